using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using PrintEngine.Document;
using PrintEngine.DocumentElements;

namespace PrintEngine.Example
{
    /// <summary>
    /// Builds a VirtualizedDocument of more than one page and writes each page as a PNG, once
    /// without and once with the demo watermark. No printer exists here, so each page is drawn
    /// onto a Bitmap's Graphics (1 pixel = 1/100 inch, A4, 1 inch margins) by calling the
    /// document's own print handlers.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string outDir = args.Length > 0 ? args[0] : "pages";
            Directory.CreateDirectory(outDir);
            Render(BuildDocument(false), Path.Combine(outDir, "page"));
            Render(BuildDocument(true), Path.Combine(outDir, "demo_page"));
        }

        static VirtualizedDocument BuildDocument(bool isDemo)
        {
            Font font = new Font(FontFamily.GenericSansSerif, 10f);
            Bitmap logo = new Bitmap(600, 100);
            using (Graphics g = Graphics.FromImage(logo))
            {
                g.Clear(Color.SteelBlue);
                g.DrawString("LOGO", new Font(FontFamily.GenericSansSerif, 40f, FontStyle.Bold), Brushes.White, 20, 15);
            }

            List<float> widths = new List<float> { 120, 250, 250 };
            Queue<PrintableObject> items = new Queue<PrintableObject>();

            PrintableTextCell title = new PrintableTextCell("Report (H{2}O sample)", Color.LightGray);
            title.Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
            title.MaxHeight = 30;
            items.Enqueue(title);

            for (int i = 1; i <= 5; i++)
            {
                items.Enqueue(Row(font, widths, "Row " + i, "single row", "value " + i));
            }

            PrintableTextCell breaking = new PrintableTextCell("This item ends the page (BreakAfterPrint).", Color.Khaki, Color.DarkRed);
            breaking.Font = font;
            breaking.MaxHeight = 40;
            breaking.BreakAfterPrint = true;
            items.Enqueue(breaking);

            List<PrintableRow> rows = new List<PrintableRow>();
            // The first row holds the column titles.
            rows.Add(Row(font, widths, "No.", "Table column A", "Table column B"));
            for (int i = 1; i <= 60; i++)
            {
                rows.Add(Row(font, widths, i.ToString(), "table cell A" + i, "table cell B" + i));
            }
            items.Enqueue(new PrintableTable(rows));

            PrintableTextCell end = new PrintableTextCell("End of document.", Color.White);
            end.Font = font;
            items.Enqueue(end);

            // The document pulls items one at a time and null means none are left;
            // HasMoreDataToPrint reads the same queue.
            VirtualizedDocument doc = new VirtualizedDocument(() => items.Count > 0 ? items.Dequeue() : null, isDemo);
            doc.RequestLogo = () => new PrintableProportionalImage(logo);
            doc.HasMoreDataToPrint = () => items.Count > 0;
            return doc;
        }

        static PrintableRow Row(Font font, List<float> widths, params string[] texts)
        {
            List<PrintableTextCell> cells = new List<PrintableTextCell>();
            foreach (string t in texts)
            {
                PrintableTextCell c = new PrintableTextCell(t, Color.White);
                c.Font = font;
                cells.Add(c);
            }
            // Each row gets its own copy of the widths, so no two rows share one list.
            return new PrintableRow(cells, new List<float>(widths));
        }

        static void Render(PrintDocument doc, string prefix)
        {
            // These handlers are protected, so they are reached by reflection instead of Print(),
            // which would need a printer.
            MethodInfo begin = typeof(PrintDocument).GetMethod("OnBeginPrint", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo page = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo end = typeof(PrintDocument).GetMethod("OnEndPrint", BindingFlags.Instance | BindingFlags.NonPublic);
            begin.Invoke(doc, new object[] { new PrintEventArgs() });
            bool more = true;
            // The 20-page cap ends the loop even if the document keeps reporting more pages.
            for (int n = 1; more && n <= 20; n++)
            {
                // 827 x 1169 pixels at 100 dpi is A4, 8.27 x 11.69 inches.
                using (Bitmap bmp = new Bitmap(827, 1169))
                {
                    bmp.SetResolution(100, 100);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        // With 100 dpi and pixel units, one unit is 1/100 inch, the unit
                        // PrintDocument uses for page and margin bounds.
                        g.PageUnit = GraphicsUnit.Pixel;
                        // One-inch margins: 827 - 2 x 100 = 627 wide and 1169 - 2 x 100 = 969
                        // high.
                        PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), null);
                        page.Invoke(doc, new object[] { e });
                        // The document sets HasMorePages while it prints the page; false ends the
                        // loop after this page is saved.
                        more = e.HasMorePages;
                    }
                    string file = prefix + "_" + n + ".png";
                    bmp.Save(file, ImageFormat.Png);
                    Console.WriteLine(file);
                }
            }
            // End of print is raised once after the last page, as a printer run would.
            end.Invoke(doc, new object[] { new PrintEventArgs() });
        }
    }
}
