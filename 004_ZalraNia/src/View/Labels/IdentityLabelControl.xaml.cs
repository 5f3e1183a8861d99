using System.Windows;
using System.Windows.Controls;

namespace ZalraNia.View.Labels
{
    /// <summary>
    /// One device label: its code image with the location below; a barcode already carries the
    /// name, so the name line is shown only beside a QR code.
    /// </summary>
    public partial class IdentityLabelControl : UserControl
    {
        public IdentityLabelControl(bool isBarcode)
        {
            InitializeComponent();
            if (isBarcode)
            {
                DisplayNameText.Visibility = Visibility.Collapsed;
                CodeImage.Stretch = System.Windows.Media.Stretch.Fill;
            }
        }
    }
}
