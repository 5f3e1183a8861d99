using System.Windows;
using ZalraNia.View.Controls;
using ZalraNia.ViewModel;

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
            // The login form has its own login and exit buttons: OK would confirm with no user.
            DataContextChanged += (s, e) => ConfirmButtons.Visibility = DataContext is LoginViewModel ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
