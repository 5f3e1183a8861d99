namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Model danych dla widoku odpowiedzialnego za okno informacji
    /// </summary>
    public class InformationBoxViewModel : ModalViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InformationBoxViewModel"/> class.
        /// </summary>
        public InformationBoxViewModel() : base()
        {
        }
    }
}
