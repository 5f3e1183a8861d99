/*
 * Prints a row of text cells side by side, each cell fixed to its column width. Print first
 * measures every cell through MeasureObject, adding up widths and keeping the tallest height; only
 * if that fits the offered area are the cells drawn left to right, an optional line drawn under
 * them and five units of spacing added. Otherwise nothing is drawn and PrintingFinished is false,
 * which lets PrintableTable move the row to the next page. Both Print overloads run the same
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrintEngine.DocumentElements
{
    public class PrintableRow : PrintableObject
    {
        private List<PrintableTextCell> _cells;
        /// <summary>
        /// Cells and widths pair by index, and a count mismatch throws. The widths are written into
        /// the caller's cell objects as their MaxWidth.
        /// </summary>
        public PrintableRow(List<PrintableTextCell> Cells, List<float> ColumnsWidth)
        {
            UseBorder = true;
            if (Cells.Count != ColumnsWidth.Count)
            {
                throw new Exception("Invalid columns width number.");
            }

            for (int i = 0; i < Cells.Count; i++)
            {
                Cells[i].MaxWidth = ColumnsWidth[i];
            }

            _direction = PrintDirection.Horizontal;

            _cells = Cells;
        }

        public override SizeF Print(Graphics g, RectangleF printableArea,out bool PrintingFinished)
        {
            SizeF printedSize = new SizeF();

            foreach (PrintableTextCell cell in _cells)
            {
                SizeF cellSize = cell.MeasureObject();
                printedSize.Width += cellSize.Width;
                // The fit check uses measured text widths, not column widths: cells measuring 40
                // and 70 in columns of 100 each need only 110 units of width.
                if (cellSize.Height > printedSize.Height)
                {
                    printedSize.Height = cellSize.Height;
                }
            }

            if (printedSize.Height <= printableArea.Height && printedSize.Width <= printableArea.Width)
            {
                PrintingFinished = true;
                float currentLeft = printableArea.X;
                float maxSize = 0;
                foreach (PrintableTextCell cell in _cells)
                {
                    bool CellPrintFinished;
                    // Each cell is offered the whole remaining area starting at its left edge; its
                    // own MaxWidth limits how wide it draws.
                    SizeF cellSize = cell.Print(g, new RectangleF(currentLeft, printableArea.Y, printableArea.Width, printableArea.Height), out CellPrintFinished);
                    if (maxSize < cellSize.Height)
                    {
                        maxSize = cellSize.Height;
                    }
                    // Steps by the column width, not the text width, so columns line up from row
                    // to row.
                    currentLeft += cell.MaxWidth;
                }
                printedSize.Height = maxSize;
                if (this.UseBorder)
                {
                    // The rule sits one unit above the row's bottom and spans the full offered
                    // width, not just the sum of the columns.
                    g.DrawLine(Pens.Black, new PointF(printableArea.X, printableArea.Y + printedSize.Height - 1), new PointF(printableArea.X + printableArea.Width, printableArea.Y + printedSize.Height - 1));
                }
                
                // Five units of spacing below each row, counted in the height the table adds up.
                printedSize.Height += 5;
                return printedSize;
            }
            else
            {
                // An empty size means the table adds nothing for this row before carrying it over.
                PrintingFinished = false;
                return new SizeF();
            }
        }

        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool IsPrint)
        {
            SizeF printedSize = new SizeF();

            foreach (PrintableTextCell cell in _cells)
            {
                SizeF cellSize = cell.MeasureObject();
                printedSize.Width += cellSize.Width;
                if (cellSize.Height >printedSize.Height)
                {
                    printedSize.Height = cellSize.Height;
                }
            }

            if (printedSize.Height <= printableArea.Height && printedSize.Width <= printableArea.Width)
            {
                PrintingFinished = true;
                float currentLeft = printableArea.X;
                float maxSize = 0;
                foreach (PrintableTextCell cell in _cells)
                {
                    bool CellPrintFinished;
                    SizeF cellSize = cell.Print(g, new RectangleF(currentLeft, printableArea.Y,printableArea.Width, printableArea.Height), out CellPrintFinished);
                    if (maxSize < cellSize.Height)
                    {
                        maxSize = cellSize.Height;
                    }
                    currentLeft += cell.MaxWidth;
                }
                printedSize.Height = maxSize;
                if (this.UseBorder)
                {
                    g.DrawLine(Pens.Black, new PointF(printableArea.X, printableArea.Y + printedSize.Height - 1), new PointF(printableArea.X + printableArea.Width, printableArea.Y + printedSize.Height - 1));
                }
                
                printedSize.Height += 5;
                return printedSize;
            }
            else
            {
                PrintingFinished = false;
                return new SizeF();
            }
        }
    }
}
