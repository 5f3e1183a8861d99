/*
 * A text column with an extra Name, which the custom grid uses to match stored column positions.
 */
using System.Windows.Controls;

namespace ZalraNia.View.Controls
{
    public class DataGridTextColumnCustom : DataGridTextColumn
    {
        public string Name { get; set; }
        public int Position { get; set; }
    }
}
