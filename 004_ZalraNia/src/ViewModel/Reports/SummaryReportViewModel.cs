/*
 * Builds a printable summary report for a customer from the database context. For each checked
 * language it adds the customer header, counts of failed electrical measurements by type, retest
 * figures, location, device and test counts, and protection class totals, all as two-column tables
 * in one list. The list is exposed through an enumerator that VirtualizedDocument reads one object
 * at a time through RequestNextPrintableObject, with RequestLogo and HasMoreDataToPrint as further
 * callbacks. RestartEnumerator rewinds that enumerator, so PrepareDocument must run before any
 * read. GetRaportIndex reads the report number from the settings database for the title, and
 * AddRaportIndex increments it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using ZalraNia.Model.DatabaseEngine;
using PrintEngine.DocumentElements;
using PrintEngine.Document;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.Structure;
using System.Drawing;
using FontStyle = System.Drawing.FontStyle;
using System.Windows;
using System.Windows.Forms;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel.Reports
{
    public class SummaryReportViewModel : ReportBaseViewModel
    {
        #region Members

        /// <summary>
        /// Source of the customer, tests and nodes; when it is null, PrepareDocument does nothing.
        /// </summary>
        private IDatabaseContext _context;
        /// <summary>
        /// Set by PrepareDocument over the built list, read by RequestNextPrintableObject and
        /// rewound by RestartEnumerator. It stays null until the first PrepareDocument call.
        /// </summary>
        private IEnumerator<PrintableObject> _printableEnumerator;

        /// <summary>
        /// Reloaded from the context on each language pass of PrepareDocument, so after that method
        /// runs it holds the last load.
        /// </summary>
        public List<Test> Tests
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        public SummaryReportViewModel(Tree Customer, IDatabaseContext context)
            : base(Customer)
        {
            _context = context;
            IncludeChilds = true;
            PrintLastTestOnly = false;
        }

        #endregion

        protected override void AddRaportIndex()
        {
            try
            {
                // Increments the stored summary report number, so a value of "7" becomes "8". A
                // missing or non-numeric value is left as it is, and any exception is logged
                // instead of thrown.
                SettingsDBContext settingsContext = SettingsDBContext.GetSettingsContext();

                Setting index = settingsContext.Settings.Where(x => x.Key == "RaportSummaryIndex").FirstOrDefault();
                if (index != null)
                {
                    int val;
                    bool result = int.TryParse(index.Value, out val);
                    if (result)
                    {
                        index.Value = (int.Parse(index.Value) + 1).ToString();
                    }
                }

                // Runs whether or not the value was changed.
                settingsContext.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #region PrintableEnumerator

        public override void RestartEnumerator()
        {
            if (_printableEnumerator != null)
            {
                // Rewinds to before the first object, so the next RequestNextPrintableObject
                // returns the first item again. It is skipped when no document has been prepared
                // yet.
                _printableEnumerator.Reset();
            }
            
            base.RestartEnumerator();
        }

        private PrintableObject RequestNextPrintableObject()
        {
            // Hands out the next prepared object, or null once the list is exhausted.
            // PrepareDocument must have set the enumerator first.
            if (_printableEnumerator.MoveNext() == true)
            {
                return _printableEnumerator.Current;
            }

            return null;
        }

        private PrintableObject RequestLogo()
        {
            // A pack URI names an application resource, which is loaded as a stream and turned
            // into an image. Any other value is passed to PrintableProportionalImage as it is. In
            // both cases the logo height is capped at 100.
            if (Logo.StartsWith("pack://"))
            {
                var imageStream = System.Windows.Application.GetResourceStream(new Uri(Logo)).Stream;

                var image = System.Drawing.Image.FromStream(imageStream);
                var imageObject = new PrintableProportionalImage(image);
                imageObject.MaxHeight = 100;
                return imageObject;
            }
            else
            {
                var imageObject = new PrintableProportionalImage(Logo);
                imageObject.MaxHeight = 100;
                return imageObject;
            }
        }

        private bool HasMoreDataToPrint()
        {
            // Answers true on every call, however far the enumerator has advanced.
            return true;
        }

        #endregion

        #region PrepareDocument

        protected override void PrepareDocument(bool preview, bool print)
        {
            // Without a context, no document is built and no render or print request is raised.
            if (_context == null)
                return;

            List<PrintableObject> list = new List<PrintableObject>();
            // One full copy of the report is added for each checked language, in list order. If no
            // language is checked, the document has no content.
            List<LanguageResource> languageResoureceList = AvailableLanguages.Where(l => l.IsChecked).ToList();

            var enumerator = languageResoureceList.GetEnumerator();

            Tree registratedUser = ZalraNiaSettings.CreateUserFromRegistrationData();
            string summaryReportValue = Properties.Settings.Default.SummaryReportValue;

            while (enumerator.MoveNext())
            {
                // The language file is read from that language's data folder.
                LangProvider translator = new LangProvider(enumerator.Current.DataLocalization + "\\Lang.xml");

                summaryReportValue = Properties.Settings.Default.SummaryReportValue;
                // The stored title is used only when it is set and the translator's language
                // matches the current UI language. Otherwise the translated caption is used with
                // the report number appended, for example the caption followed by " 12", or with
                // nothing appended when numbering is disabled.
                if (string.IsNullOrEmpty(summaryReportValue) || translator.CurrentLang != ZalraNiaSettings.Lang.CurrentLang)
                {
                    summaryReportValue = translator.ReadValue("MainForm", "SummaryReport") + GetRaportIndex();
                }

                list.Add(new PrintableCustomerData(translator, _context.Customer, registratedUser, summaryReportValue));

                #region ReportData

                // Tests are reloaded on every language pass.
                Tests = _context.TestList();

                Dictionary<string, int> failCounts = new Dictionary<string, int>();
                Dictionary<string, int> retestCounts = new Dictionary<string, int>();

                // Only tests evaluated FAIL are scanned. Within each one, every distinct failing
                // measurement type adds its number of failing entries. For example, one test with
                // two failing entries of a type and another test with one gives a total of 3 for
                // that type.
                var failTestsCollection = Tests.Where(t => t.Evaluation == Evaluation.FAIL).Select(t => t.ElectricalTests).ToList();
                if (failTestsCollection != null)
                {
                    foreach (var failTestCollection in failTestsCollection)
                    {
                        foreach (string failTestName in failTestCollection.Where(val => val.Evaluation == Evaluation.FAIL).Select(val => val.Type).Distinct().ToList())
                        {
                            // Both branches compute the same count; the check only decides between
                            // adding the key and adding to its existing total.
                            if (failCounts.ContainsKey(failTestName))
                            {
                                int count = failTestCollection.Where(val => val.Evaluation == Evaluation.FAIL && val.Type == failTestName).Select(val => val.Id).Count();
                                failCounts[failTestName] = failCounts[failTestName] + count;
                            }
                            else
                            {
                                int count = failTestCollection.Where(val => val.Evaluation == Evaluation.FAIL && val.Type == failTestName).Select(val => val.Id).Count();
                                failCounts.Add(failTestName, count);
                            }
                        }
                    }
                }

                string monthCaption = translator.ReadValue("Translations", "MonthCaption") + " ";
                string classCaption = translator.ReadValue("Translations", "ClassCaption") + " ";
                string reTestCaption = translator.ReadValue("Translations", "NoReTestSet") + " ";

                // Distinct parents of the tests that have a retest date. allTests counts all
                // distinct parents, and a null parent also counts as one. If 10 parents are found
                // and 7 have a retest date, a row with the no-retest caption and 3 is added.
                var reTestedTests = Tests.Select(t => t.Parent).Where(t => t != null && t.ReTestDate != null).Distinct().ToList();
                int allTests = Tests.Select(t => t.Parent).Distinct().Count();
                if (reTestedTests != null)
                {
                    if (allTests != reTestedTests.Count)
                    {
                        retestCounts.Add(reTestCaption, allTests - reTestedTests.Count);
                    }
                }
                
                // For each retested parent, each Cycle value is counted into retestCounts under
                // the value followed by the month caption. Each Class of protection value is
                // counted into retCounts under the class caption followed by the value.
                var machineValues = reTestedTests.Select(t => t.Values).ToList();
                Dictionary<string, int> retCounts = new Dictionary<string, int>();
                foreach(var machineValueSet in machineValues)
                {
                    var cyclesArray = machineValueSet.Where(v => v.Key == "Cycle").ToList();
                    if (cyclesArray != null)
                    {
                        foreach (var cycle in cyclesArray)
                        {
                            // Two parents with cycle 12 give one entry, 12 followed by the month
                            // caption, with a count of 2.
                            if (retestCounts.ContainsKey(cycle.Value + monthCaption) == false)
                            {
                                retestCounts.Add(cycle.Value + monthCaption, 1);
                            }
                            else
                            {
                                retestCounts[cycle.Value + monthCaption] = retestCounts[cycle.Value + monthCaption] + 1;
                            }
                        }
                    }

                    var protectionArray = machineValueSet.Where(v => v.Key == "Class of protection").ToList();
                    if (protectionArray != null)
                    {
                        foreach (var protection in protectionArray)
                        {
                            if (retCounts.ContainsKey(classCaption + protection.Value) == true)
                            {
                                retCounts[classCaption + protection.Value] = retCounts[classCaption + protection.Value] + 1;
                            }
                            else
                            {
                                retCounts.Add(classCaption + protection.Value, 1);
                            }
                        }
                    }
                }

                // Buildings and Objects are counted together as locations.
                int buildingsCount = _context.Nodes.Where(n => n.Type == TreeType.Building || n.Type == TreeType.Object).Count();
                int deviceCount = _context.Nodes.Where(n => n.Type == TreeType.Device).Count();
                // Counts every test from a fresh load. testCountRange counts only the loaded tests
                // dated between DateFrom and DateTo, with both ends included.
                int testCount = _context.TestList().Count();
                int testCountRange = Tests.Where(t => t.Date >= DateFrom && t.Date <= DateTo).Count();

                // The Fails heading is added only when at least one failing type was counted.
                if (failCounts.Keys.Count > 0)
                {
                    list.Add(new PrintableTextCell(translator.ReadValue("MainReportGrid", "Fails"), Color.LightBlue, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
                    foreach (var key in failCounts.Keys)
                    {
                        // Each entry becomes its own one-row table with two columns of 320: the
                        // name, then the count.
                        PrintableTable table = new PrintableTable
                            (
                                 new List<PrintableRow>()
                                {
                                    new PrintableRow
                                    (
                                            new List<PrintableTextCell>()
                                            {
                                                new PrintableTextCell(key, Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                                new PrintableTextCell(failCounts[key].ToString(), Color.White, Color.Black){Font = new Font("Arial", 11)}
                                            },
                                            new List<float>()
                                            {
                                                320, 320
                                            }

                                   )
                                }
                             );

                        list.Add(table);
                    }
                }

                // Unlike Fails, the Retests heading is added even when there are no retest rows.
                list.Add(new PrintableTextCell(translator.ReadValue("MainReportGrid", "Retests"), Color.LightBlue, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
                foreach (var key in retestCounts.Keys)
                {
                    PrintableTable table = new PrintableTable
                        (
                             new List<PrintableRow>()
                            {
                                    new PrintableRow
                                    (
                                            new List<PrintableTextCell>()
                                            {
                                                new PrintableTextCell(key, Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                                new PrintableTextCell(retestCounts[key].ToString(), Color.White, Color.Black){Font = new Font("Arial", 11)}
                                            },
                                            new List<float>()
                                            {
                                                320, 320
                                            }

                                    )
                            }
                         );

                    list.Add(table);
                }

                //Locations
                list.Add(new PrintableTextCell(translator.ReadValue("MainReportGrid", "Locations"), Color.LightBlue, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
                // The locations row uses the same translated text as the heading added just above
                // it.
                PrintableTable columsPart = new PrintableTable
                    (
                         new List<PrintableRow>()
                        {
                            new PrintableRow
                            (
                                    new List<PrintableTextCell>()
                                    {
                                        new PrintableTextCell(translator.ReadValue("MainReportGrid", "Locations"), Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                        new PrintableTextCell(buildingsCount.ToString(), Color.White, Color.Black) { Font = new Font("Arial", 11)}
                                    },
                                    new List<float>()
                                    {
                                        320, 320
                                    }

                            )
                        }
                     );

                list.Add(columsPart);

                //Devices
                columsPart = new PrintableTable
                    (
                         new List<PrintableRow>()
                        {
                            new PrintableRow
                            (
                                    new List<PrintableTextCell>()
                                    {
                                        new PrintableTextCell(translator.ReadValue("MainReportGrid", "Appliences"), Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                        new PrintableTextCell(deviceCount.ToString(), Color.White, Color.Black) { Font = new Font("Arial", 11)}
                                    },
                                    new List<float>()
                                    {
                                        320, 320
                                    }
                            )
                        }
                     );

                list.Add(columsPart);

                //TestCount
                columsPart = new PrintableTable
                    (
                         new List<PrintableRow>()
                        {
                            new PrintableRow
                            (
                                    new List<PrintableTextCell>()
                                    {
                                        new PrintableTextCell(translator.ReadValue("MainReportGrid", "TestCountRange"), Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                        new PrintableTextCell(testCountRange.ToString(), Color.White, Color.Black) { Font = new Font("Arial", 11)}
                                    },
                                    new List<float>()
                                    {
                                        320, 320
                                    }
                            )
                        }
                     );

                list.Add(columsPart);

                // The all-tests count row follows the date-range row, so both figures appear side
                // by side.
                columsPart = new PrintableTable
                    (
                         new List<PrintableRow>()
                        {
                            new PrintableRow
                            (
                                    new List<PrintableTextCell>()
                                    {
                                        new PrintableTextCell(translator.ReadValue("MainReportGrid", "TestCount"), Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                        new PrintableTextCell(testCount.ToString(), Color.White, Color.Black) { Font = new Font("Arial", 11)}
                                    },
                                    new List<float>()
                                    {
                                        320, 320
                                    }
                            )
                        }
                     );

                list.Add(columsPart);

                // The Other section lists the protection class totals; its heading is added even
                // when there are none.
                list.Add(new PrintableTextCell(translator.ReadValue("MainReportGrid", "Other"), Color.LightBlue, Color.Black) { Font = new Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
                foreach (var key in retCounts.Keys)
                {
                    PrintableTable table = new PrintableTable
                        (
                             new List<PrintableRow>()
                            {
                                    new PrintableRow
                                    (
                                            new List<PrintableTextCell>()
                                            {
                                                new PrintableTextCell(key, Color.White, Color.Black){ Font = new Font("Arial", 11, FontStyle.Bold) },
                                                new PrintableTextCell(retCounts[key].ToString(), Color.White, Color.Black){Font = new Font("Arial", 11)}
                                            },
                                            new List<float>()
                                            {
                                                320, 320
                                            }

                                    )
                            }
                         );

                    list.Add(table);
                }
                #endregion
            }

            // The enumerator covers the content of every language pass, in order.
            _printableEnumerator = list.GetEnumerator();

            VirtualizedDocument document = new VirtualizedDocument(RequestNextPrintableObject, IsDemo);
            document.RequestLogo = RequestLogo;
            document.HasMoreDataToPrint = HasMoreDataToPrint;

            // Preview and print are checked separately. When both are true, the render request is
            // raised twice and the print request follows.
            if (preview == true)
            {
                RaiseRequestRenderDocument(document);
            }

            if (print == true)
            {
                RaiseRequestRenderDocument(document);
                RaiseRequestPrintDocument(document);
            }
        }

        #endregion

        protected override string GetRaportIndex()
        {
            string val = "";

            try
            {
                SettingsDBContext settingsContext = SettingsDBContext.GetSettingsContext();
                string enabled = settingsContext.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault()?.Value;
                // Numbering is off only when the setting reads exactly "False". A missing setting
                // gives null and keeps numbering on.
                if (enabled == false.ToString())
                {
                    return "";
                }

                Setting index = settingsContext.Settings.Where(x => x.Key == "RaportSummaryIndex").FirstOrDefault();
                if (index != null)
                {
                    val = index.Value;
                }
            }
            catch
            {
            }
            
            // The leading space separates the number from the caption, so index 12 gives " 12". If
            // the setting is missing or reading it fails, only the space is returned.
            return " " + val;
        }
    }
}
