/*
 * Builds a PAT test report from a tree of devices and passes it to a virtualized document for
 * preview or printing. PrepareDocument flattens the selected tree into device-level nodes and
 * picks each node's tests by date and result filter. It then creates one page object per selected
 * test for every checked language. The VirtualizedDocument pulls those pages one at a time through
 * RequestNextPrintableObject and stops when HasMoreDataToPrint sees the pull counter reach the
 * page total, so RestartEnumerator must reset both before the same pages are read again.
 * AddRaportIndex separately updates a stored report counter in the settings database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Ionic.Zip;
using PrintEngine.Document;
using PrintEngine.DocumentElements;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using Image = System.Drawing.Image;

namespace ZalraNia.ViewModel.Reports
{
    public class StandardPatReportViewModel : ReportBaseViewModel
    {
        private Tree _root;
        private Tree _customer;
        private string[] _settings;
        private FixedDocument doc;
        private IEnumerator<PrintableObject> _printableEnumerator;
        private int pagesRequests;
        private int PagesCount;

        public StandardPatReportViewModel(Tree Root,Tree Customer):base(Customer)
        {
            _root = Root;
            _customer = Customer;
            // With this default, FilterResults keeps only each node's newest test and ignores the
            // date range.
            PrintLastTestOnly = true;

        }

        protected override void AddRaportIndex()
        {
            try
            {
                var db = SettingsDBContext.GetSettingsContext();
                // If the row is missing, no value changes, but SaveChanges still runs.
                var row = db.Settings.Where(x => x.Key == "RaportPatIndex").FirstOrDefault();
                if (row != null)
                {
                    // With the flag set, the value is lowered here and raised again below, so the
                    // net change is zero: "7" becomes "6" and then "7". Without the flag, "7"
                    // becomes "8". A non-numeric value makes int.Parse throw, and the catch below
                    // logs the error.
                    if (standardRaportDecrement)
                        row.Value = (int.Parse(row.Value) - 1).ToString();

                    int index = 0;
                    if (int.TryParse(row.Value, out index))
                        row.Value = (int.Parse(row.Value) + 1).ToString();

                    standardRaportDecrement = false;
                }
                db.SaveChanges();
            }
            catch (Exception ex)
            { Logger.LogError(ex);}
            
        }
        
        #region Printing Logic
        /// <summary>
        /// Only a successful MoveNext counts as a page request. Once the list is used up, the
        /// method returns null.
        /// </summary>
        private PrintableObject RequestNextPrintableObject()
        {
            if (_printableEnumerator.MoveNext())
            {
                pagesRequests++;
                return _printableEnumerator.Current;
            }
            return null;
        }

        private PrintableObject RequestLogo()
        {
            if (Logo.StartsWith("pack://"))
                return new PrintableProportionalImage(Image.FromStream(Application.GetResourceStream(new Uri(Logo)).Stream)) { MaxHeight = 100 };
            else
                return new PrintableProportionalImage(Logo) { MaxHeight = 100 };
        }

        private bool HasMoreDataToPrint()
        {
            // With 3 pages, the third request brings the counter to 3, and 3 < 3 is false, so the
            // document stops asking.
            return pagesRequests < PagesCount;
        }

        protected override void PrepareDocument(bool preview, bool print)
        {
            // Without a root, neither the counters nor the enumerator are touched, and nothing is
            // raised.
            if (_root == null)
                return;
            PagesCount = 0;
            pagesRequests = 0;
            List<PrintablePATpage> AllResults = new List<PrintablePATpage>();

            // Pages are grouped by language in list order, so 2 checked languages and 5 selected
            // tests give 10 pages, with the first 5 in the first language.
            var enumer = AvailableLanguages.Where(l => l.IsChecked).ToList().GetEnumerator();


            ItemsToPrint = PrepareNodeList(_root);

            FilterAppliancesByName();

            Tree User = ZalraNiaSettings.CreateUserFromRegistrationData();

            while (enumer.MoveNext())
            {
                // Each language's strings come from the Lang.xml file in its localization folder.
                LangProvider lang = new LangProvider(enumer.Current.DataLocalization + @"\Lang.xml");

                foreach (Tree node in ItemsToPrint)
                {
                    foreach (Test item in FilterResults(node))
                    {
                        _settings = SelectedColumnLabels;
                        var printable = new PrintablePATpage(lang, node, item, _settings);
                        printable.Customer = _customer;
                        printable.User = User;

                        AllResults.Add(printable);
                    }
                }
            }

            // When no nodes were found, no document is raised, but the counters were already reset
            // above.
            if (ItemsToPrint != null && ItemsToPrint.Count > 0)
            {
                PagesCount = AllResults.Count;
                _printableEnumerator = AllResults.GetEnumerator();

                if (preview)
                {
                    // The preview and print documents share the same enumerator and pull counter.
                    var virtualizedDocumentPreview = new VirtualizedDocument(RequestNextPrintableObject,IsDemo,false);
                    virtualizedDocumentPreview.RequestLogo = RequestLogo;
                    virtualizedDocumentPreview.HasMoreDataToPrint = HasMoreDataToPrint;
                    RaiseRequestRenderDocument(virtualizedDocumentPreview);
                }

                if (print)
                {
                    var virtualizedDocumentPreview = new VirtualizedDocument(RequestNextPrintableObject,IsDemo,true);
                    virtualizedDocumentPreview.RequestLogo = RequestLogo;
                    virtualizedDocumentPreview.HasMoreDataToPrint = HasMoreDataToPrint;
                    RaiseRequestPrintDocument(virtualizedDocumentPreview);
                }
            }
            
        }
        #endregion


        private List<Test> FilterResults(Tree node)
        {
            List<Test> results = new List<Test>();
            if (PrintLastTestOnly)
            {
                // OrderBy is a stable sort, so when two tests have the same date, the one listed
                // later is treated as the latest.
                var last = node.Tests.OrderBy(x => x.Date).LastOrDefault();
                if (last != null)
                    results.Add(last);
            }
            else
            {
                // Both ends of the date range are inclusive.
                List<Test> range = node.Tests.Where(t => t.Date >= DateFrom && t.Date <= DateTo).ToList();
                if (range != null && range.Count > 0)
                    results.AddRange(range);
            }

            // The result filter runs after the tests are chosen. If the newest test failed and
            // only passes are wanted, the node gives no page, even when an older test passed.
            if (FilterChecked == FilterOption.PASSED)
                results = results.Where(t => t.Evaluation == Evaluation.PASS).ToList();

            if (FilterChecked == FilterOption.FAILED)
                results = results.Where(t => t.Evaluation == Evaluation.FAIL).ToList();

            return results;
        }

        /// <summary>
        /// Device nodes are added as they are. Other nodes are descended into only when
        /// IncludeChilds is true, and otherwise give nothing. UserDefined nodes are handled
        /// separately and are descended into whatever IncludeChilds says.
        /// </summary>
        List<Tree> PrepareNodeList(Tree Node)
        {
            var temp = new List<Tree>();
            if (Node.Type != TreeType.Device && Node.Type != TreeType.UserDefined && IncludeChilds)
                foreach (var chld in Node.Childs)
                {
                    var currchield = PrepareNodeList(chld);
                    if (currchield != null && currchield.Count > 0)
                        temp.AddRange(currchield);
                }
            else if (Node.Type == TreeType.Device)
                temp.Add(Node);
            else if (Node.Type == TreeType.UserDefined)
            {
                // If no template matches, the default type is used, which is not
                // TreeFiledSetForDevice, so the node's children are descended into instead.
                var template = ZalraNiaSettings.SettingsContext.Templates.Where(t => t != null && t.Id == Node.TemplateId).Select(t => t.Type).FirstOrDefault();
                if (template == TemplateType.TreeFiledSetForDevice)
                    temp.Add(Node);
                else
                    foreach (var chld in Node.Childs)
                    {
                        var currchield = PrepareNodeList(chld);
                        if (currchield != null && currchield.Count > 0)
                            temp.AddRange(currchield);
                    }
            }
            return temp;
        }

        public override void RestartEnumerator()
        {
            // The enumerator stays null until PrepareDocument has built pages.
            if (_printableEnumerator != null)
                _printableEnumerator.Reset();
            pagesRequests = 0;
            base.RestartEnumerator();
        }

        public override void Dispose()
        {
            // Clears the held references before the base class releases its own resources.
            doc = null;
            _root = null;
            _customer = null;
            _currentLang = null;
            base.Dispose();
        }
    }
}
