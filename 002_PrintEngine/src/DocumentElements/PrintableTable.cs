/*
 * Prints its rows one under another and can span several pages. When a row does not fit, that row
 * is remembered and PrintingFinished is false; the next Print call starts again from that row at
 * the top of the new area. After the last row the marker is cleared, so a later print starts from
 * the first row. Both Print overloads run the same steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrintEngine.DocumentElements
{
    public class PrintableTable : PrintableObject
    {
        private List<PrintableRow> _rowList;
        public PrintableTable(List<PrintableRow> RowList)
        {
            _rowList = RowList;
            _direction = PrintDirection.Vertical;
        }

        /// <summary>
        /// Row to resume from on the next call; null means start at the first row. Both Print
        /// overloads share it.
        /// </summary>
        private PrintableRow currentRow;
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished)
        {
            SizeF printedArea = new SizeF();
            int startIndex = 0;
            if (currentRow != null)
            {
                startIndex = _rowList.IndexOf(currentRow);
            }

            for (int i = startIndex; i < _rowList.Count; i++)
            {
                bool rowPrintFinished=false;
                // Each row gets the area below the rows already printed: with an area at Y 200 of
                // height 500 and rows of 30 and 40 printed, the third starts at 270 with 430 left.
                SizeF tempSize = _rowList[i].Print(g, new RectangleF(printableArea.X, printableArea.Y + printedArea.Height,
                    printableArea.Width, printableArea.Height - printedArea.Height), out rowPrintFinished);
                if (rowPrintFinished)
                {
                    printedArea.Height += tempSize.Height;
                }
                else
                {
                    currentRow = _rowList[i];
                    PrintingFinished = false;
                    // Returns only the height printed on this page.
                    return printedArea;
                }
            }
            currentRow = null;
            PrintingFinished = true;
            return printedArea;
        }

        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool IsPrint)
        {
            SizeF printedArea = new SizeF();
            int startIndex = 0;
            if (currentRow != null)
            {
                startIndex = _rowList.IndexOf(currentRow);
            }

            for (int i = startIndex; i < _rowList.Count; i++)
            {
                bool rowPrintFinished = false;
                SizeF tempSize = _rowList[i].Print(g, new RectangleF(printableArea.X, printableArea.Y + printedArea.Height,
                    printableArea.Width, printableArea.Height - printedArea.Height), out rowPrintFinished);
                if (rowPrintFinished)
                {
                    printedArea.Height += tempSize.Height;
                }
                else
                {
                    currentRow = _rowList[i];
                    PrintingFinished = false;
                    return printedArea;
                }
            }
            currentRow = null;
            PrintingFinished = true;
            return printedArea;
        }
    }
}
