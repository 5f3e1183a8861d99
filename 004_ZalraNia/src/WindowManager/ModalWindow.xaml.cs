using System.Windows;

namespace ZalraNia.WindowManager
{
    /// <summary>
    /// Interaction logic for ModalWindow.xaml
    /// </summary>
    public partial class ModalWindow : Window
    {
        /// <summary>
        /// Plain window; its markup declares no content of its own.
        /// </summary>
        public ModalWindow()
        {
            InitializeComponent();
        }

    }
}
