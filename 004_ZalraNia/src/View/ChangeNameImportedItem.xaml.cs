using System.Windows;

namespace ZalraNia.View
{
    /// <summary>
    /// Asks whether an imported node that clashes by name is merged (confirm) or renamed (cancel).
    /// </summary>
    public partial class ChangeNameImportedItem : Window
    {
        public ChangeNameImportedItem()
        {
            InitializeComponent();
        }
    }
}
