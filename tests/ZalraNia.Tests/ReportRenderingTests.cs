using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using PrintEngine.Document;
using PrintEngine.DocumentElements;
using Xunit;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.ViewModel.Reports;

namespace ZalraNia.Tests
{
    /// <summary>
    /// Each report view model builds its document as the "Show preview" button asks for it, and the
    /// first page is drawn onto a bitmap (no printer here) by the document's own page handler.
    /// There is no OCR: a page "holds" a value when changing that value (same length) changes the
    /// drawn page. The PAT certificate (StandardPatReportViewModel) draws through PrintablePATpage,
    /// which reads the WPF App class, so it can't run under Mono and is not rendered here.
    /// </summary>
    public class ReportRenderingTests
    {
        Tree device;
        Test test;
        TreeValue customerName;
        ZalraNiaContext context;

        public ReportRenderingTests()
        {
            // The view models list the languages under BaseDirectory + "Data"; the test host's base
            // directory has no closing separator (the program's has), so that name is linked to Data/.
            string dataLink = AppDomain.CurrentDomain.BaseDirectory + "Data";
            if (!System.IO.Directory.Exists(dataLink))
                System.Diagnostics.Process.Start("ln", "-s \"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data") + "\" \"" + dataLink + "\"").WaitForExit();
            DataFolder.Fresh();
            context = DataFolder.Customer("ACME");
            customerName = new TreeValue { Parent = context.Customer, Key = "Name", Value = "ACME Ltd" };
            context.Customer.Values.Add(customerName);
            device = DataFolder.Node(context.Customer, TreeType.Device, "DRILL-07");
            test = DataFolder.AddTest(device, DateTime.Today, Evaluation.PASS);
            context.ApplyChanges();
        }

        /// <summary>The document the view model hands to the view, its first page drawn on a bitmap.</summary>
        static Bitmap FirstPage(ReportBaseViewModel report)
        {
            return Pages(report).First();
        }

        /// <summary>Every page of the document, each drawn on a bitmap while the document says more follow.</summary>
        static IEnumerable<Bitmap> Pages(ReportBaseViewModel report)
        {
            VirtualizedDocument document = null;
            report.RequestRenderDocument += (s, e) => document = (VirtualizedDocument)s;
            foreach (var lang in report.AvailableLanguages)
                lang.IsChecked = true;
            report.OnRenderRequest.Execute(null);
            Assert.NotNull(document);
            // The view models read the default logo through WPF's resource stream (Mono has no WPF):
            // the logo band gets a plain image here.
            document.RequestLogo = () => new PrintableProportionalImage(new Bitmap(300, 60)) { MaxHeight = 100 };

            bool more = true;
            while (more)
            {
                Bitmap page = new Bitmap(827, 1169);
                page.SetResolution(100, 100);
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    var e = new PrintPageEventArgs(g, new Rectangle(50, 50, 727, 1069), new Rectangle(0, 0, 827, 1169), null);
                    typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(document, new object[] { e });
                    more = e.HasMorePages;
                }
                yield return page;
            }
        }

        static byte[] Pixels(Bitmap page)
        {
            BitmapData data = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] bytes = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            page.UnlockBits(data);
            return bytes;
        }

        /// <summary>
        /// The page carries the DEMO watermark (black at alpha 100 over white: grey 155), then each
        /// change of the data shows on the page.
        /// </summary>
        static void AssertPageShows(Func<ReportBaseViewModel> report, params Action[] changes)
        {
            Bitmap first = FirstPage(report());
            byte[] before = Pixels(first);
            int watermark = Enumerable.Range(0, before.Length / 4).Count(i => before[i * 4] == 155 && before[i * 4 + 1] == 155 && before[i * 4 + 2] == 155);
            Assert.True(watermark > 20000, "DEMO watermark pixels: " + watermark);
            // The same data draws the same page, so a difference below comes from the change.
            Assert.Equal(before, Pixels(FirstPage(report())));

            foreach (Action change in changes)
            {
                change();
                byte[] after = Pixels(FirstPage(report()));
                Assert.NotEqual(before, after);
                before = after;
            }
        }

        [Fact]
        public void OverallReportPageShowsCustomerDeviceAndEvaluation()
        {
            AssertPageShows(() => new GeneralReportViewModel(context.Customer, context.Customer, context),
                () => customerName.Value = "ZORG Inc",
                () => device.ShortName = "SAW-0042",
                () => test.Evaluation = Evaluation.FAIL);
        }

        [Fact]
        public void DetailedReportPageShowsCustomerDeviceAndMeasuredValue()
        {
            AssertPageShows(() => new DetailedReportViewModel(context.Customer, context.Customer, context) { IncludeChilds = true },
                () => customerName.Value = "ZORG Inc",
                () => device.ShortName = "SAW-0042",
                () => test.ElectricalTests.Single().ElectricalResults.First().Value = "0.98");
        }

        [Fact]
        public void DetailedReportPrintsASectionForEachTickedLanguage()
        {
            var report = new DetailedReportViewModel(context.Customer, context.Customer, context) { IncludeChilds = true };
            report.AvailableLanguages = report.AvailableLanguages.Concat(report.AvailableLanguages).ToList();
            // One device: each language's section (customer header, device, "Approved" line) fills one page.
            byte[][] pages = Pages(report).Select(Pixels).ToArray();
            Assert.Equal(2, pages.Length);
            Assert.Equal(pages[0], pages[1]);
        }

        [Fact]
        public void ReportTitleCarriesTheNumberOnlyWhileNumberingIsOn()
        {
            // A fresh settings database has numbering off, as the Options box shows it.
            Func<ReportBaseViewModel> report = () => new GeneralReportViewModel(context.Customer, context.Customer, context);
            byte[] before = Pixels(FirstPage(report()));
            using (var settings = SettingsDBContext.GetSettingsContext())
            {
                settings.Settings.Single(s => s.Key == "RaportOverallIndex").Value = "8";
                settings.SaveChanges();
                Assert.Equal(before, Pixels(FirstPage(report())));

                settings.Settings.Single(s => s.Key == "IsNumerationEnabled").Value = true.ToString();
                settings.SaveChanges();
                Assert.NotEqual(before, Pixels(FirstPage(report())));
            }
        }

        [Fact]
        public void CustomerHeaderBlockReachesBelowItsTallerColumnAndLeavesTheCustomerAsItIs()
        {
            // City stored before the zip code: the block prints the zip code first.
            context.Customer.Values.Add(new TreeValue { Parent = context.Customer, Key = "City", Value = "Leeds" });
            context.Customer.Values.Add(new TreeValue { Parent = context.Customer, Key = "Zip code", Value = "LS1" });
            context.ApplyChanges();
            var contractor = new Tree();
            contractor.Values.Add(new TreeValue { Parent = contractor, Key = "Address", Value = "1 Road\nUnit 2\nBlock 3\nFloor 4\nRoom 5\nNorth\nEngland" });

            Bitmap page = new Bitmap(827, 1169);
            float height;
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                bool finished;
                height = new PrintableCustomerData(ZalraNiaSettings.Lang, context.Customer, contractor, "Report")
                    .Print(g, new RectangleF(50, 50, 727, 1069), out finished, true).Height;
            }
            byte[] pixels = Pixels(page);
            int lowestDrawnRow = Enumerable.Range(0, page.Height).Last(y => Enumerable.Range(0, page.Width).Any(x => pixels[(y * page.Width + x) * 4] != 255));
            Assert.True(50 + height > lowestDrawnRow, "block ends at " + (50 + height) + ", drawing at " + lowestDrawnRow);

            // Printing changes nothing stored: the next save still goes through.
            customerName.Value = "ZORG Inc";
            context.ApplyChanges();
            var reopened = ZalraNiaContext.CreateContext(DataFolder.FileOf("ACME"), false);
            Assert.Equal("ZORG Inc", reopened.TreeValues.Single(v => v.Key == "Name").Value);
        }

        [Fact]
        public void SummaryReportPageShowsCustomerDeviceCycleAndFailedTestType()
        {
            AssertPageShows(() => new SummaryReportViewModel(context.Customer, context),
                () => customerName.Value = "ZORG Inc",
                () => device.Values.Single(v => v.Key == "Cycle").Value = "24",
                () => { test.Evaluation = Evaluation.FAIL; test.ElectricalTests.Single().Evaluation = Evaluation.FAIL; });
        }
    }
}
