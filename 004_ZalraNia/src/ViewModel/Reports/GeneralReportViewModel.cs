/*
 * Builds a printable general inspection report for the devices under a chosen tree node, with one
 * section per checked language. PrepareNodeList collects the device-level nodes from the root, and
 * PrepareDocument turns each node's filtered results into table rows. The result is a flat list of
 * printable objects, which a VirtualizedDocument pulls one at a time through
 * RequestNextPrintableObject. The report title can carry a running number kept in the settings
 * database: GetRaportIndex reads it and AddRaportIndex increments it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel.Reports
{
    /// <summary>
    /// Wygenerowanie raportu z wybranego obszaru lub wszystkich badań.
    /// </summary>
    public class GeneralReportViewModel : ReportBaseViewModel
    {
        #region Fields

        private List<Test> _tests = null;
        /// <summary>
        /// Supplied by the constructor. PrepareDocument does nothing while it is null, and its
        /// Customer fills the customer block of every language section.
        /// </summary>
        private IDatabaseContext _context = null;
        /// <summary>
        /// Node the report starts from; PrepareNodeList walks down from here.
        /// </summary>
        private Tree _root;

        #endregion //Fields

        #region PROPERTIES

        public List<Test> Tests
        {
            get { return _tests; }
            set { _tests = value; }
        }

        /// <summary>
        /// Returns the running report number with a leading space, so it can be appended straight
        /// to the localized title. For example, a stored "17" gives " 17".
        /// </summary>
        protected override string GetRaportIndex()
        {
            string retValue = String.Empty;
            try
            {

                SettingsDBContext settingsContext = SettingsDBContext.GetSettingsContext();
                // false.ToString() is "False", so numbering is switched off only when the stored
                // string matches that exactly. A missing key gives null, which does not match, so
                // numbering stays on.
                if (settingsContext.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault()?.Value == false.ToString())
                {
                    // When numbering is off, the result is empty with no leading space.
                    return retValue;
                }

                var raportIndex = settingsContext.Settings.Where(x => x.Key == "RaportOverallIndex").FirstOrDefault();

                if (raportIndex != null) retValue = raportIndex.Value;

            }
            catch
            {

            }
            // A missing index key or any swallowed exception still yields a single space.
            return " " + retValue;
        }

        /// <summary>
        /// Increments the stored report number and saves it. A non-numeric value is left unchanged,
        /// and SaveChanges runs either way.
        /// </summary>
        protected override void AddRaportIndex()
        {
            try
            {

                SettingsDBContext settingsContext = SettingsDBContext.GetSettingsContext();

                var raportIndex = settingsContext.Settings.Where(x => x.Key == "RaportOverallIndex").FirstOrDefault();

                if (raportIndex != null)
                {
                    int index;
                    if (System.Int32.TryParse(raportIndex.Value, out index))
                    {
                        raportIndex.Value = (Int32.Parse(raportIndex.Value) + 1).ToString();
                    }                    
                }

                settingsContext.SaveChanges();

            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the caller carries on without knowing
                // the counter did not advance.
                Logger.LogError(e);
            }
        }
        /// <summary>
        /// The base constructor takes the customer node. The defaults print every test rather than
        /// only the last one, and descend into child nodes.
        /// </summary>
        public GeneralReportViewModel(Tree Customer, Tree Root, IDatabaseContext context):base(Customer)
        {
            _context = context;
            _root = Root;

            PrintLastTestOnly = false;
            IncludeChilds = true;
        }

        #endregion //PROPERTIES

        #region Prepare ITEMS to print
        /// <summary>
        /// Returns the printable nodes beneath Node in depth-first order. For example, a group
        /// holding Device A and a subgroup with Device B yields [A, B]. A null node yields an empty
        /// list.
        /// </summary>
        private List<Tree> PrepareNodeList(Tree Node)
        {
            List<Tree> retValue = new List<Tree>();

            if (Node == null)
            {
                return retValue;
            }
            //drukuj podrzęde jeżeli jest zaznaczona IncludeChilds
            if ((Node.Type != TreeType.Device) 
                && (Node.Type != TreeType.UserDefined)
                && IncludeChilds)
            {
                // Container nodes are only expanded when IncludeChilds is set. With it cleared, a
                // node that is neither Device nor UserDefined falls through every branch and
                // contributes nothing.
                foreach (Tree node in Node.Childs)
                {
                    List<Tree> łista = PrepareNodeList(node);
                    if ((łista != null) && (łista.Count > 0))
                    {
                        retValue.AddRange(łista);
                    }
                }
            }
            //jeśli podrzędy mają się nie pojawić lub nie ma co już drukować childrenow
            else if (Node.Type == TreeType.Device)
            {
                retValue.Add(Node);
            }
            else if (Node.Type == TreeType.UserDefined)
            {
                // A user-defined node counts as a printable item only if its template's type is
                // TreeFiledSetForDevice. If no template matches, the default enum value is
                // compared instead.
                if (ZalraNiaSettings.SettingsContext.Templates.Where(t => (t != null && t.Id == Node.TemplateId)).Select(t => t.Type).FirstOrDefault() == TemplateType.TreeFiledSetForDevice)
                {
                    retValue.Add(Node);
                }
                else
                {
                    // Other user-defined nodes are always expanded, even when IncludeChilds is
                    // false.
                    foreach (Tree node in Node.Childs)
                    {
                        List<Tree> l = PrepareNodeList(node);
                        if ((l != null) && (l.Count > 0))
                        {
                            retValue.AddRange(l);
                        }
                    }
                }
            }


            return retValue;
        }
        /// <summary>
        /// Walks the object list built by PrepareDocument. It stays null until a document has been
        /// prepared.
        /// </summary>
        private IEnumerator<PrintEngine.DocumentElements.PrintableObject> _printableEnumerator;
        /// <summary>
        /// Rewinds the object enumerator before the base restart, so a second pass hands out the
        /// same objects from the first one again.
        /// </summary>
        public override void RestartEnumerator()
        {
            if (_printableEnumerator != null)
            {
                _printableEnumerator.Reset();
            }
            base.RestartEnumerator();
        }
        /// <summary>
        /// Feeds the virtualized document one object at a time and returns null once the list is
        /// exhausted. It needs PrepareDocument to have assigned the enumerator first.
        /// </summary>
        private PrintEngine.DocumentElements.PrintableObject RequestNextPrintableObject()
        {
            if (_printableEnumerator.MoveNext())
            {
                return _printableEnumerator.Current;
            }
            return null;
        }
        private PrintEngine.DocumentElements.PrintableObject RequestLogo()
        {
            if (Logo.StartsWith("pack://"))
            {
                return new PrintEngine.DocumentElements.PrintableProportionalImage(System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri(Logo)).Stream)) { MaxHeight = 100 };                
            }
            else
            {                
                return new PrintEngine.DocumentElements.PrintableProportionalImage(Logo) { MaxHeight = 100 };
            }

        }
        /// <summary>
        /// Always reports more data; the end of the content is signalled only by
        /// RequestNextPrintableObject returning null.
        /// </summary>
        private bool HasMoreDataToPrint() { return true; }
        #endregion
        #region printing 
        /// <summary>
        /// Builds every language section into one list before creating the document, so all
        /// sections print one after another in the same document.
        /// </summary>
        protected override void PrepareDocument(bool preview, bool print)
        {
            if (_context == null)
            {
                return;
            }
            List<PrintEngine.DocumentElements.PrintableObject> objectsToPrint = new List<PrintEngine.DocumentElements.PrintableObject>();
            // Only languages the user checked are included, in the order they appear in
            // AvailableLanguages.
            var languages = AvailableLanguages.Where(l => l.IsChecked).ToList().GetEnumerator();

            // The node list is computed once and shared by all language sections.
            ItemsToPrint= PrepareNodeList(_root);

            FilterAppliancesByName();

            Tree currentUser = ZalraNiaSettings.CreateUserFromRegistrationData();
            string overalLReportIndex = ZalraNia.Properties.Settings.Default.OverallReportValue;


            while (languages.MoveNext())
            {
                LangProvider lang = new LangProvider(languages.Current.DataLocalization + @"\Lang.xml");

                overalLReportIndex = ZalraNia.Properties.Settings.Default.OverallReportValue;
                // The stored report title is used only when it is set and the section's language
                // matches the current UI language. Otherwise the localized OverallReport text plus
                // GetRaportIndex is used.
                if (string.IsNullOrEmpty(overalLReportIndex) || lang.CurrentLang != ZalraNiaSettings.Lang.CurrentLang)
                {
                    overalLReportIndex = lang.ReadValue("MainForm", "OverallReport") + GetRaportIndex();
                }
        

                objectsToPrint.Add(new PrintableCustomerData(lang, _context.Customer, currentUser, overalLReportIndex));

                //legenda                    
                objectsToPrint.Add(new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("MainReportGrid", "Inspection"), System.Drawing.Color.LightBlue, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseBorder = true });

                // Header row with five columns whose widths (100, 200, 100, 150, 100, totalling
                // 650) match the data rows below. The ReTestDate label is read with the
                // single-argument ReadValue, unlike the other labels.
                PrintEngine.DocumentElements.PrintableTable table = new PrintEngine.DocumentElements.PrintableTable(
                    new List<PrintEngine.DocumentElements.PrintableRow>() {
                                                    new PrintEngine.DocumentElements.PrintableRow(new List<PrintEngine.DocumentElements.PrintableTextCell>()
                                                    {
                                                        new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("MainReportGrid", "ApplienceID"), System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true },
                                                        new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("MainReportGrid", "Localization"), System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true },
                                                        new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("MainReportGrid", "Date"), System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true },
                                                        new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("ReTestDate"), System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true },
                                                        new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("MainReportGrid", "Evaluation"), System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true }
                                                    }.ToList(), new List<float>(){100, 200, 100,150, 100})
                                                }.ToList());
                objectsToPrint.Add(table);

                // One row per filtered result of each node. The date is the result's own, the
                // retest date is the node's, and the evaluation enum name is translated through
                // the DefaultValues section.
                foreach (Tree Node in ItemsToPrint)
                {
                    var filteredResults = FilterResults(Node);
                    foreach (var filteredResult in filteredResults)
                    {
                        List<PrintEngine.DocumentElements.PrintableRow> rows = new List<PrintEngine.DocumentElements.PrintableRow>() {

                                new PrintEngine.DocumentElements.PrintableRow(

                                new List<PrintEngine.DocumentElements.PrintableTextCell>() {
                                    new PrintEngine.DocumentElements.PrintableTextCell(Node.ShortName, System.Drawing.Color.White, System.Drawing.Color.Black){ Font = new System.Drawing.Font("Arial", 10) },
                                    new PrintEngine.DocumentElements.PrintableTextCell(Node.Localization, System.Drawing.Color.White, System.Drawing.Color.Black){ Font = new System.Drawing.Font("Arial", 10) },

                                    new PrintEngine.DocumentElements.PrintableTextCell(filteredResult.Date.HasValue ? filteredResult.Date.Value.ToShortDateString():"", System.Drawing.Color.White, System.Drawing.Color.Black){ Font = new System.Drawing.Font("Arial", 10) },
                                    new PrintEngine.DocumentElements.PrintableTextCell(Node.ReTestDate.HasValue ? Node.ReTestDate.Value.ToShortDateString():"", System.Drawing.Color.White, System.Drawing.Color.Black){ Font = new System.Drawing.Font("Arial", 10) },

                                    new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("DefaultValues", filteredResult.Evaluation.ToString()), System.Drawing.Color.White, System.Drawing.Color.Black){ Font = new System.Drawing.Font("Arial", 10) },

                                    }.ToList()
                                ,new List<float>(){100, 200, 100, 150, 100})
                                };
                        
                        // Each data row becomes its own table with the same column widths, so the
                        // rows line up under the header.
                        table = new PrintEngine.DocumentElements.PrintableTable(rows);
                        objectsToPrint.Add(table);
                    }
                }

                // Two blank cells add vertical space before the approval signature line that
                // closes each language section.
                objectsToPrint.Add(new PrintEngine.DocumentElements.PrintableTextCell(" ", System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
                objectsToPrint.Add(new PrintEngine.DocumentElements.PrintableTextCell(" ", System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 11, FontStyle.Bold), MaxHeight = 21, UseCenterOfArea = true });
                objectsToPrint.Add(new PrintEngine.DocumentElements.PrintableTextCell(lang.ReadValue("MainReportGrid", "Approved") + "          .................................................", System.Drawing.Color.White, System.Drawing.Color.Black) { Font = new System.Drawing.Font("Arial", 10), MaxHeight = 21 });
            }

            //jeżeli mamy cokolwiek do drukowania to wygenerujmy dokument
            if (ItemsToPrint != null && ItemsToPrint.Count > 0)
            {
                // The document is created only when at least one node was found; otherwise the
                // objects built above are discarded and nothing is raised.
                _printableEnumerator=objectsToPrint.GetEnumerator();
                var document = new PrintEngine.Document.VirtualizedDocument(RequestNextPrintableObject, IsDemo);
                document.RequestLogo = RequestLogo;
                document.HasMoreDataToPrint = HasMoreDataToPrint;
                if (preview)
                {
                    RaiseRequestRenderDocument(document);
                }

                // When preview and print are both set, the document is rendered twice: once for
                // preview and again before printing.
                if (print)
                {
                    RaiseRequestRenderDocument(document);
                    RaiseRequestPrintDocument(document);
                }
            }
        }
        #endregion
    }
}
