using ZalraNia.View.Controls;

namespace ZalraNia.View
{
    /// <summary>
    /// Shows any ModalViewModel through the DataTemplate for its type, with its Caption and the
    /// confirm and cancel commands; a nested ModalPopup opens as another PATModalWindow.
    /// </summary>
    public partial class PATModalWindow : MyWindow
    {
        public PATModalWindow()
        {
            InitializeComponent();
        }
    }
}
