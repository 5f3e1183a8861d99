/*
 * A modal view model that adds only a settable Title to its base.
 */
using ZalraNia.Model;

namespace ZalraNia.ViewModel
{
    public class WarningGoogleMailViewModel:ModalViewModel
    {
        public string Title { get; set; }

        public WarningGoogleMailViewModel()
            : base()
        { 
        
        }
    }
}
