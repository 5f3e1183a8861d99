/*
 * Prints a stream of PrintableObject items supplied on demand by delegates, laying them out one
 * below another inside the page margins. Each page starts with the object left unfinished on the
 * previous page, or otherwise with the logo from RequestLogo, confined to a 100-unit band at the
 * top. After an object finishes, RequestPrintableObject supplies the next one, placed below the
 * height just used, and a null result ends printing. An unfinished object is kept for the next
 * page, while an object with BreakAfterPrint ends the page and HasMoreDataToPrint decides whether
 * another follows. In demo mode a translucent rotated watermark is drawn over each page.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;
using PrintEngine.Document;
using PrintEngine.DocumentElements;

namespace PrintEngine.Document
{
    public class VirtualizedDocument : PrintDocument
    {
        public delegate PrintableObject RequestPrintableObjectDelegate();

        public delegate bool HasMoreData();

        private bool _isPrint;

        private bool _isDemo = true;

        private int _pageCount = 1;

        private int _currentPageNo;

        /// <summary>
        /// Object that ran out of room on the previous page; it is printed first, with the full
        /// margin height, when the next page begins.
        /// </summary>
        private PrintableObject _lastObject;

        public VirtualizedDocument(RequestPrintableObjectDelegate PrintableObjectFiller, bool IsDemo)
        {
            _isDemo = IsDemo;
            RequestPrintableObject = PrintableObjectFiller;
        }

        /// <summary>
        /// IsPrint is passed unchanged to every object's Print call; the other constructor leaves
        /// it false.
        /// </summary>
        public VirtualizedDocument(RequestPrintableObjectDelegate PrintableObjectFiller, bool IsDemo, bool IsPrint)
        {
            _isPrint = IsPrint;
            _isDemo = IsDemo;
            RequestPrintableObject = PrintableObjectFiller;

        }

          /// <summary>
          /// Consulted only after an object with BreakAfterPrint finishes; its result becomes
          /// e.HasMorePages, so it must be assigned before such an object is printed.
          /// </summary>
          public HasMoreData HasMoreDataToPrint
        {
            get;
            set;
        }

        public RequestPrintableObjectDelegate RequestPrintableObject
        {
            get;
            private set;
        }

        public RequestPrintableObjectDelegate RequestLogo
        {
            get;
            set;
        }   

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            _currentPageNo = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            _currentPageNo = _pageCount;
            PrintableObject objectToPrint;
            if (_lastObject != null)
            {
                objectToPrint = _lastObject;
            }
            else
            {
                
                // A page with nothing carried over always starts with the logo, so RequestLogo
                // must be set before printing.
                objectToPrint = RequestLogo();
            }
            bool PrintingFinished = false;
            // The logo gets a band 100 units tall; an item carried over from the previous page
            // gets the whole page height.
            RectangleF remainArea = new RectangleF(e.MarginBounds.X, e.MarginBounds.Y, e.MarginBounds.Width, _lastObject != null ? e.MarginBounds.Height : 100);
            while (objectToPrint != null)
            {
                SizeF printedSize = objectToPrint.Print(e.Graphics, remainArea, out PrintingFinished, _isPrint);
                if (!PrintingFinished)
                {
                    e.HasMorePages = true;
                    _lastObject = objectToPrint;
                    objectToPrint = null;
                }
                else
                {
                    if (!objectToPrint.BreakAfterPrint)
                    {
                        _lastObject = null; 
                        objectToPrint = RequestPrintableObject(); 
                        // The next object gets the space below what was just printed, down to the
                        // bottom margin: with MarginBounds.Y of 100 and a logo 60 units tall, it
                        // starts at 160 and may use Bottom minus 160.
                        remainArea = new RectangleF(e.MarginBounds.X, remainArea.Y + printedSize.Height,
                        e.MarginBounds.Width,  e.MarginBounds.Bottom - (remainArea.Y + printedSize.Height));
                    }
                    else
                    {
                        _lastObject = null; 
                        objectToPrint = null; 
                        e.HasMorePages = HasMoreDataToPrint();
                    }
                }
            }

            if (_isDemo)
            {
                // The watermark grid starts right of and above the margins: left and top margins
                // of 100 give a start point of (200, -500) in the rotated coordinates.
                float currentLeft = e.MarginBounds.Left * 2;
                float currentTop = e.MarginBounds.Top * -5;
                e.Graphics.TranslateTransform(e.PageBounds.Left, e.PageBounds.Bottom);
                // The origin moves to the bottom-left corner and the axes turn along the page
                // diagonal: for an 850 by 1100 page, Atan2(-1100, 850) is about -52.3 degrees,
                // rounded to -52.
                e.Graphics.RotateTransform(Convert.ToInt32(Math.Atan2(-e.PageBounds.Height, e.PageBounds.Width) * 180 / Math.PI));

                SizeF sz = new SizeF();
                while (currentLeft < e.MarginBounds.Right)
                {
                    while (currentTop < e.MarginBounds.Bottom)
                    {
                        sz = e.Graphics.MeasureString("DEMO DEMO", new Font("Arial", 200F, FontStyle.Bold));
                        e.Graphics.DrawString("DEMO DEMO", new Font("Arial", 200F, FontStyle.Bold), new SolidBrush(Color.FromArgb(100, Color.Black)), new PointF(currentLeft, currentTop));
                        currentTop += sz.Height;
                    }

                    currentLeft += sz.Width;
                }
            }
            _pageCount++;
            base.OnPrintPage(e);
        }
    }
}
