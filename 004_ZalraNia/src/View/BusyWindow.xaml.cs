using System.Windows;

namespace ZalraNia.View
{
    /// <summary>
    /// "Please wait" bar for a BusyContentViewModel; its Height is fixed because the owner places
    /// it on the bottom edge of the work area by it.
    /// </summary>
    public partial class BusyWindow : Window
    {
        public BusyWindow()
        {
            InitializeComponent();
        }
    }
}
