using System.Windows.Controls;

namespace ZalraNia.View.Labels
{
    /// <summary>
    /// Interaction logic for LabelView.xaml
    /// </summary>
    public partial class LabelView : UserControl
    {
        /// <summary>
        /// Only builds the XAML-defined content; this control has no code-behind logic.
        /// </summary>
        public LabelView()
        {
            InitializeComponent();
        }
    }
}
