/*
 * Drives VirtualizedDocument page by page without a printer. Document feeds items from a queue
 * through the pull delegate, counts logo requests and reports whether items remain. Render resets
 * the shared counters and draws each page into a bitmap by invoking PrintDocument's protected
 * OnPrintPage. It stops when a page reports no more pages. Cell keeps a static log of the page and
 * rectangle of each finished draw, which the tests check against the margins, the item order and
 * the logo count.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrintEngine.Controls;
using PrintEngine.Document;
using PrintEngine.DocumentElements;
using Xunit;

namespace PrintEngine.Tests
{
    public class VirtualizedDocumentTests
    {
        /// <summary>
        /// Left and top are 100. With the 827 by 1169 page, right and bottom are 100 too: 100 + 627
        /// = 727 and 100 + 969 = 1069.
        /// </summary>
        static readonly Rectangle Margin = new Rectangle(100, 100, 627, 969);

        /// <summary>A text cell that records where it was drawn on a page (measuring is not recorded).</summary>
        class Cell : PrintableTextCell
        {
            public static List<Cell> Log = new List<Cell>();
            public static Graphics Page;
            public int PageNo;
            public RectangleF Drawn;

            public Cell(string text) : base(text, Color.White) { Font = new Font(FontFamily.GenericSansSerif, 10f); }

            public override SizeF Print(Graphics g, RectangleF area, out bool finished)
            {
                SizeF size = base.Print(g, area, out finished);
                // Only a finished draw onto the current page's graphics counts, so measuring
                // passes and partial draws add no entry.
                if (finished && g == Page)
                {
                    // Pages is the number of the page Render is drawing, counted from 1.
                    PageNo = Pages;
                    Drawn = new RectangleF(area.Location, size);
                    Log.Add(this);
                }
                return size;
            }

            public override SizeF Print(Graphics g, RectangleF area, out bool finished, bool isPrint)
            {
                // The overload with isPrint runs through the recording one, so items drawn either
                // way are logged.
                return Print(g, area, out finished);
            }
        }

        static int Pages;
        static int Logos;

        static VirtualizedDocument Document(IEnumerable<PrintableObject> items, bool isDemo = false)
        {
            Queue<PrintableObject> queue = new Queue<PrintableObject>(items);
            // The pull gives the next queued item, or null once the queue is empty.
            VirtualizedDocument doc = new VirtualizedDocument(() => queue.Count > 0 ? queue.Dequeue() : null, isDemo);
            // Each logo is a 600 by 100 image, and every request is counted.
            doc.RequestLogo = () => { Logos++; return new PrintableProportionalImage(new Bitmap(600, 100)); };
            doc.HasMoreDataToPrint = () => queue.Count > 0;
            return doc;
        }

        /// <summary>Draws every page onto a bitmap (no printer here) and returns the pages.</summary>
        static List<Bitmap> Render(PrintDocument doc)
        {
            Cell.Log.Clear();
            Pages = 0;
            Logos = 0;
            List<Bitmap> pages = new List<Bitmap>();
            // OnPrintPage is protected, so reflection calls it directly, with no printer or print
            // controller involved.
            MethodInfo onPage = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
            bool more = true;
            // The 20-page cap ends the loop if the document never reports its last page.
            while (more && Pages < 20)
            {
                Bitmap bmp = new Bitmap(827, 1169);
                // At 100 dpi one pixel is one hundredth of an inch, the unit of the page and
                // margin bounds passed below.
                bmp.SetResolution(100, 100);
                Pages++;
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    Cell.Page = g;
                    PrintPageEventArgs e = new PrintPageEventArgs(g, Margin, new Rectangle(0, 0, 827, 1169), null);
                    onPage.Invoke(doc, new object[] { e });
                    more = e.HasMorePages;
                }
                pages.Add(bmp);
            }
            return pages;
        }

        [Fact]
        public void ItemsFlowOverPagesInsideTheMarginsEachDrawnOnce()
        {
            List<Cell> cells = Enumerable.Range(1, 80).Select(i => new Cell("Item " + i)).ToList();

            Render(Document(cells));

            Assert.True(Pages > 1);
            // The log equals the cell list, so every cell was drawn exactly once and in the queued
            // order.
            Assert.Equal(cells, Cell.Log);
            Assert.All(cells, c => Assert.True(c.Drawn.Bottom <= Margin.Bottom));
            // every page is used to its bottom: the next item would not have fitted
            foreach (int page in Enumerable.Range(1, Pages - 1))
            {
                Assert.True(cells.Where(c => c.PageNo == page).Max(c => c.Drawn.Bottom) + cells[0].Drawn.Height > Margin.Bottom);
            }
            // the carried-over item, not a logo, opens the next page
            Assert.Equal(1, Logos);
        }

        [Fact]
        public void TableContinuesAtTheTopOfTheNextPageWithoutALogo()
        {
            // Sixty rows of two 200-wide cells need more than one page. 120 logged cells show that
            // each cell was drawn once.
            List<List<Cell>> rowCells = Enumerable.Range(1, 60).Select(i => new List<Cell> { new Cell("A" + i), new Cell("B" + i) }).ToList();
            PrintableTable table = new PrintableTable(rowCells.Select(r => new PrintableRow(r.Cast<PrintableTextCell>().ToList(), new List<float> { 200, 200 })).ToList());

            Render(Document(new PrintableObject[] { table }));

            Assert.Equal(2, Pages);
            Assert.Equal(1, Logos);
            Assert.Equal(120, Cell.Log.Count);
            Cell first = Cell.Log.First(c => c.PageNo == 2);
            // The first cell on page 2 sits exactly at the top margin, with no logo above it. The
            // single logo request was for page 1.
            Assert.Equal(Margin.Top, first.Drawn.Top);
            Assert.All(Cell.Log, c => Assert.True(c.Drawn.Bottom <= Margin.Bottom));
        }

        [Fact]
        public void BreakAfterPrintEndsThePageAndTheNextPageStartsWithTheLogo()
        {
            Cell breaking = new Cell("break");
            // BreakAfterPrint ends the page after this cell, although the small next cell would
            // fit below it.
            breaking.BreakAfterPrint = true;
            Cell next = new Cell("next");

            Render(Document(new PrintableObject[] { breaking, next }));

            Assert.Equal(2, Pages);
            Assert.Equal(2, Logos);
            Assert.Equal(2, next.PageNo);
            // next starts 100 below the top margin, right under the second page's 100-high logo.
            Assert.Equal(Margin.Top + 100, next.Drawn.Top);
        }

        [Fact]
        public void DemoDocumentCarriesTheWatermark()
        {
            Bitmap plain = Render(Document(new PrintableObject[] { new Cell("x") }, false))[0];
            Bitmap demo = Render(Document(new PrintableObject[] { new Cell("x") }, true))[0];

            // Samples a 40 by 50 grid, x every 20 pixels from 0 to 780 and y from 200 to 1082 in
            // steps of 18. It counts points whose red channel is below 200.
            int Dark(Bitmap b) => Enumerable.Range(0, 40).SelectMany(x => Enumerable.Range(0, 50).Select(y => b.GetPixel(x * 20, 200 + y * 18))).Count(p => p.R < 200);
            Assert.Equal(0, Dark(plain));
            // The plain page has no dark sample in that area, while the watermark darkens more
            // than 100 of the 2000 points.
            Assert.True(Dark(demo) > 100);
        }

        [Fact]
        public void PreviewFormHostsTheDocumentInAFilledControl()
        {
            using (PrintPreview preview = new PrintPreview())
            {
                VirtualizedDocument doc = Document(new PrintableObject[0]);
                preview.printPreviewControl1.Document = doc;

                // The preview control must be the form's first control, docked to fill it.
                Assert.Same(preview.printPreviewControl1, preview.Controls[0]);
                Assert.Equal(DockStyle.Fill, preview.printPreviewControl1.Dock);
                Assert.Same(doc, preview.printPreviewControl1.Document);
            }
        }
    }
}
