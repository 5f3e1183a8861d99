using System.Windows;

namespace ZalraNia.View
{
    /// <summary>
    /// Warning shown when a Gmail SMTP server is entered.
    /// </summary>
    public partial class WarningGoogleMailWindow : Window
    {
        public WarningGoogleMailWindow()
        {
            InitializeComponent();
        }
    }
}
