using System.Windows.Controls;

namespace ZalraNia.View.Labels
{
    /// <summary>
    /// Interaction logic for QrCodeLabelView.xaml
    /// </summary>
    public partial class QrCodeLabelView : UserControl
    {
        /// <summary>
        /// Only builds the XAML-defined content; this control has no code-behind logic.
        /// </summary>
        public QrCodeLabelView()
        {
            InitializeComponent();
        }
    }
}
