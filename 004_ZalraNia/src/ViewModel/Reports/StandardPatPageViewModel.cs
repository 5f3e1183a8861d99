/*
 * Builds the data one report page binds to for a single test. The constructor takes node, customer
 * and test from ReportSettings, builds the contractor from registration data, and picks the test's
 * visual inspection entry. HasVisualTests, HasImages and Files are derived from that entry. The
 * constructor leaves Lang unset, so it must be assigned before any label property is read.
 * Electrical results, title, logo and demo flags are left for the caller to set.
 */
using System.Collections.Generic;
using System.Linq;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel.Reports
{
    public class StandardPatPageViewModel
    {
        private Tree _device;
        private Test _test;
        private List<ElectricalTest> _electricalTestsResults;
        private Tree _customer;
        private string _title;
        private Tree _contractor;
        private bool _hasVisualTests;


        public LangProvider Lang { get; set; }

        public Tree Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public Test Test
        {
            get { return _test; }
            set { _test = value; }
        }

        public List<ElectricalTest> ElectricalTestsResults
        {
            get { return _electricalTestsResults; }
            set { _electricalTestsResults = value; }
        }

        public Tree Customer
        {
            get { return _customer; }
            set { _customer = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public Tree Contractor
        {
            get { return _contractor; }
            set { _contractor = value; }
        }

        public bool HasVisualTests
        {
            get { return _hasVisualTests; }
            set { _hasVisualTests = value; }
        }

        private ElectricalTest _visualInspectionResult;

        public ElectricalTest VisualInspectionResult
        {
            get { return _visualInspectionResult; }
            set { _visualInspectionResult = value; }
        }

        public bool HasImages
        {
            // True only when a visual inspection entry exists and its Files list holds at least
            // one item.
            get { return _visualInspectionResult != null && _visualInspectionResult.Files != null && _visualInspectionResult.Files.Count > 0; }
        }

        public bool PrintLogo { get; set; }

        public string Logo { get; set; }

        public bool IsDemo { get; set; }

        public List<TestFile> Files
        {
            get
            {
                if (_visualInspectionResult != null && _visualInspectionResult.Files != null)
                {
                    // Repeated items are dropped using TestFile's equality, and each read builds a
                    // new list.
                    return _visualInspectionResult.Files.Distinct().ToList();
                }
                // Returns null, not an empty list, when there is no entry or its Files is null. An
                // entry with an empty Files list yields an empty list instead.
                return null;
            }
        }

        /// <summary>
        /// settings.Test and its ElectricalTests must be non-null, or the constructor throws. The
        /// Node, Customer and Test references are copied as they are.
        /// </summary>
        public StandardPatPageViewModel(ReportSettings settings)
        {
            _device = settings.Node;
            _customer = settings.Customer;
            _test = settings.Test;
            // The contractor comes from the stored registration data, not from settings, and is
            // rebuilt on each construction.
            _contractor = ZalraNiaSettings.CreateUserFromRegistrationData();
            // Matches Type against the upper-cased literal with an exact, case-sensitive
            // comparison and keeps only the first match. If there is no match, the result is null.
            _visualInspectionResult = _test.ElectricalTests.Where(v=>v.Type == "VisualInspection".ToUpper()).FirstOrDefault();
            // Fixed at construction. Assigning VisualInspectionResult later does not update it,
            // while HasImages and Files follow the new value.
            _hasVisualTests = _visualInspectionResult != null;
        }
        #region Language

        /// <summary>
        /// Each label calls Lang on every read, with no caching. All labels except Evaluation read
        /// from the MainReportGrid section.
        /// </summary>
        public string CustomerLabel
        {
            get { return Lang.ReadValue("MainReportGrid", "CustomerLabel"); }
        }
        public string ContractorLabel
        {
            get { return Lang.ReadValue("MainReportGrid", "ContractorLabel"); }
        }
        public string ApplienceInfo
        {
            get { return Lang.ReadValue("MainReportGrid", "ApplienceInfo"); }
        }
        public string VisualCheck
        {
            get { return Lang.ReadValue("MainReportGrid", "VisualCheck"); }
        }
        public string Testresult
        {
            get { return Lang.ReadValue("MainReportGrid", "Testresult"); }
        }
        public string TestType
        {
            get { return Lang.ReadValue("MainReportGrid", "TestType"); }
        }
        public string Result
        {
            get { return Lang.ReadValue("MainReportGrid", "Result"); }
        }
        public string Limit
        {
            get { return Lang.ReadValue("MainReportGrid", "Limit"); }
        }
        public string Testingdevice
        {
            get { return Lang.ReadValue("MainReportGrid", "Testingdevice"); }
        }
        public string Summary
        {
            get { return Lang.ReadValue("MainReportGrid", "Summary"); }
        }
        public string Inspector
        {
            get { return Lang.ReadValue("MainReportGrid", "Inspector"); }
        }
        public string Approved
        {
            get { return Lang.ReadValue("MainReportGrid", "Approved"); }
        }
        public string TestDate
        {
            get { return Lang.ReadValue("MainReportGrid", "TestDate"); }
        }
        public string OverallEvaluation
        {
            get { return Lang.ReadValue("MainReportGrid", "OverallEvaluation"); }
        }
        public string Evaluation
        {
            get
            {
                // Uses the single-argument ReadValue overload, unlike the section-and-key lookups
                // above.
                return Lang.ReadValue("Evaluation");
            }
        }
        #endregion
    }
}
