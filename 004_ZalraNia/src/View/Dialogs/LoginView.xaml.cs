using System.Windows;
using System.Windows.Controls;
using ZalraNia.ViewModel;

namespace ZalraNia.View.Dialogs
{
    /// <summary>
    /// Login form for LoginViewModel. A PasswordBox's password can't be bound, so it is handed to
    /// UserPassword on every change.
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            LoginViewModel model = DataContext as LoginViewModel;
            if (model != null)
                model.UserPassword = (sender as PasswordBox).Password;
        }
    }
}
