/*
 * Code-behind for the importer control; its constructor only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace ZalraNia.View.Importer
{
    /// <summary>
    /// Interaction logic for AdvancedExcellImporterControl.xaml
    /// </summary>
    public partial class AdvancedExcellImporterControl : UserControl
    {
        public AdvancedExcellImporterControl()
        {
            InitializeComponent();
        }
    }
}
