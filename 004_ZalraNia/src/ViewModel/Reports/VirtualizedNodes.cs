/*
 * Two printable text cells that take their text from a tree node at print time rather than at
 * construction, so the node's current Localization or ShortName is what gets printed. Each starts
 * with empty text and overwrites the inherited _text just before delegating to the base Print.
 * Otherwise each prints exactly as a plain text cell.
 */
using PrintEngine.DocumentElements;
using ZalraNia.Model.Structure;
using System.Drawing;

namespace ZalraNia.ViewModel.Reports
{
    internal class VirtualizedNodeLocalization : PrintableTextCell
    {
        Tree Node;
        internal VirtualizedNodeLocalization(Tree Node, Color Background, Color Foreground)
            : base("", Background, Foreground)
        {
            this.Node = Node;
        }

        public override System.Drawing.SizeF Print(Graphics g, System.Drawing.RectangleF printableArea, out bool PrintingFinished)
        {
            _text = Node.Localization;
            return base.Print(g, printableArea, out PrintingFinished);
        }
    }

    internal class VirtualizedNodeId : PrintableTextCell
    {
        Tree Node;
        internal VirtualizedNodeId(Tree Node, Color Background, Color Foreground)
            : base("", Background, Foreground)
        {
            this.Node = Node;
        }

        public override System.Drawing.SizeF Print(Graphics g, System.Drawing.RectangleF printableArea, out bool PrintingFinished)
        {
            _text = Node.ShortName;
            return base.Print(g, printableArea, out PrintingFinished);
        }
    }
}
