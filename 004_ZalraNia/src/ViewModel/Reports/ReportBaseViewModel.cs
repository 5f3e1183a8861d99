/*
 * Holds the settings, filters and commands that a report screen uses to build, preview and print a
 * document. The constructors fill the filter lists, pick the language and create the render and
 * print commands, then open the settings database. Both commands call the virtual PrepareDocument,
 * which does nothing in this class, and the two Raise methods signal any subscriber to the render
 * and print events. FilterAppliancesByName narrows the protected ItemsToPrint list, and
 * FilterResults picks a node's tests using the date, evaluation and inspector choices. Seventeen
 * column flags are stored as "True"/"False" rows in the settings database, and reading a flag also
 * writes that column's label into SelectedColumnLabels.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Model.Structure;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model;

namespace ZalraNia.ViewModel.Reports
{
    /// <summary>
    /// Base report view model built on ModalViewModel; every notifying setter here calls the
    /// inherited RaisePropertyChanged with its own property name as a string, so renaming a
    /// property means renaming that string too.
    /// </summary>
    public class ReportBaseViewModel : ViewModel.ModalViewModel
    {
        public ToolTipViewModel ToolTipViewModel { get; set; }

        /// <summary>
        /// The sender given to RaiseRequestRenderDocument is passed on unchanged, with
        /// EventArgs.Empty as the arguments.
        /// </summary>
        public event EventHandler RequestRenderDocument;
        public void RaiseRequestRenderDocument(object sender)
        {
            // The null check skips the call when no handler is attached; invoking a null delegate
            // would throw NullReferenceException.
            if (RequestRenderDocument != null)
            {
                RequestRenderDocument(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same pattern as the render event: the sender is forwarded, EventArgs.Empty is sent, and
        /// with no subscriber nothing happens.
        /// </summary>
        public event EventHandler RequestPrintDocument;
        public void RaiseRequestPrintDocument(object sender)
        {
            if (RequestPrintDocument != null)
            {
                RequestPrintDocument(sender,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set to the global ZalraNiaSettings.Lang provider in InitializeFields, so code in derived
        /// classes can read localized text through it.
        /// </summary>
        protected      LangProvider _currentLang;     

        /// <summary>
        /// Virtual hook; this version only forces a full garbage collection and resets no state of
        /// its own.
        /// </summary>
        public virtual void RestartEnumerator()
        {
            System.GC.Collect();
        }

        /// <summary>
        /// The print command sets this to true just before PrepareDocument runs, so that call can
        /// tell it came from a print request; the render command leaves it as it is, and nothing in
        /// this class sets it back to false.
        /// </summary>
        protected bool                                                 standardRaportDecrement;
        /// <summary>
        /// Settings database context opened in the parameterless constructor after
        /// InitializeFields; every Settings*C getter and setter queries and saves through it, so
        /// those properties can only be used once construction has finished.
        /// </summary>
        private   ZalraNia.Model.SettingsProvider.SettingsDBContext _settingDB;

        /// <summary>
        /// Working list of tree nodes for the report; FilterAppliancesByName replaces it with a
        /// narrowed copy, so it must hold the full set again before a fresh filter is applied.
        /// </summary>
        protected List<Tree> ItemsToPrint;

        private  bool                                               _isLangOptionsOpened;
        private  List<LanguageResource>                             _availableLanguages;
        private  LanguageResource                                   _selectedLang;
        private  Tree                                               _customer;

        /// <summary>
        /// Backing fields for the report options; the two date fields stay at DateTime.MinValue
        /// until the Tree constructor or a setter assigns them.
        /// </summary>
        private bool      _printLastTestOnly;
        private bool      _includeChilds;
        private object    _patDocument;
        private DateTime  _dateFrom;
        private DateTime  _dateTo;

        /// <summary>
        /// Both commands are built once in InitializeFields; the public properties can swap them,
        /// but they only raise PropertyChanged when the new reference differs.
        /// </summary>
        private RelayCommand<Object> _OnPrintRequest;
        private RelayCommand<Object> _OnRenderRequest;
        /// <summary>
        /// The OnChooseProperties getter overwrites this on every read.
        /// </summary>
        ICommand                     _OnChooseProperties;

        /// <summary>
        /// Backs Visibility, the flag that the render, zoom-in and hide commands switch through
        /// VisiblePreviewButtons.
        /// </summary>
        private bool _Vivibility;

        ICommand _zoomInCommand;
        ICommand _hidePreviewIcons;

        /// <summary>
        /// The entries of filters are the exact strings that FilterAppliancesByName compares
        /// SelectedFilter against; inspectors begins with the localized "all inspectors" label,
        /// which FilterResults treats as no filter.
        /// </summary>
        private List<string> filters;
        private string       textToFilter;
        private List<string> inspectors;
        private string       selectedFilter;
        private string       selectedInspector;

        /// <summary>
        /// ALL keeps tests with any evaluation, while PASSED and FILED each keep a single
        /// evaluation in FilterResults.
        /// </summary>
        private FilterOption filterChecked;

        /// <summary>
        /// The parameterless constructor calls this first, before _settingDB is set, so nothing
        /// here may touch the Settings*C properties. It builds the choice lists, the default filter
        /// state, the selected language and the render and print commands.
        /// </summary>
        private void InitializeFields()
        {         
            _availableLanguages         =  LanguageResource.GetAvailableLanguages();

            filters = new List<string>();
            // "Id" is a literal and the second entry is localized; FilterAppliancesByName matches
            // these exact strings, so a change to either one here needs the same change there.
            filters.Add("Id");
            filters.Add(ZalraNiaSettings.Lang.ReadValue("Name"));
            // This goes through the property rather than the field, so PropertyChanged fires for
            // FilterChecked during construction.
            FilterChecked = FilterOption.ALL;

            // Empty strings mean no filter text, no field choice and no inspector choice:
            // FilterAppliancesByName leaves the list unchanged and FilterResults skips the
            // inspector step.
            textToFilter      = "";
            selectedFilter    = "";
            selectedInspector = "";
            AddInspectors();

            // Picks the first available language whose TwoIsoName contains the stored code from
            // the Lang section. Contains matches substrings, so a stored "en" matches a name that
            // is exactly "en" and also any longer name containing it. If nothing matches,
            // _selectedLang stays null and no language is marked as checked.
            _selectedLang        = _availableLanguages.Where(l => l.TwoIsoName.Contains(ZalraNiaSettings.Lang.ReadValue("Lang", "Lang"))).FirstOrDefault();
            if (_selectedLang != null) 
                _selectedLang.IsChecked = true;
            _currentLang = ZalraNiaSettings.Lang;

            // Render path: PrepareDocument(preview true, print false), then the preview buttons
            // are shown by setting Visibility to true.
            _OnRenderRequest        = new RelayCommand<Object>(x => { PrepareDocument(true, false); VisiblePreviewButtons(true); });                          
            // The order matters on the print path. The flag is set before PrepareDocument(false,
            // true) so that call can see it, and AddRaportIndex runs only after the document is
            // prepared. Both called methods are empty virtual methods in this class.
            _OnPrintRequest         = new RelayCommand<Object>(x => { standardRaportDecrement = true; PrepareDocument(false, true); AddRaportIndex(); });
        }

        /// <summary>
        /// Rebuilds the inspector choice list from the settings context. The localized "all
        /// inspectors" label comes first, then the names of inspectors of type FullInspector or
        /// ProgramOnlyInspector in the context's order; inspectors of any other type are left out.
        /// </summary>
        private void AddInspectors()
        {
            var inspectors2 = ZalraNiaSettings.SettingsContext.Inspectors.Where(
                i =>
                i.Type == InspectorType.FullInspector || i.Type == InspectorType.ProgramOnlyInspector).ToList();
            // The ObservableCollection only copies the filtered list; the loop below reads the
            // names from it.
            ObservableCollection<Inspector> Inspectors_2 = new ObservableCollection<Inspector>(inspectors2);

            inspectors = new List<string>();
            inspectors.Add(ZalraNiaSettings.Lang.ReadValue("ReportGrid", "AllInspector"));
            foreach (var inspector in Inspectors_2)
            {
                inspectors.Add(inspector.Name.ToString());
            }
        }
        /// <summary>
        /// Narrows ItemsToPrint by TextToFilter on the field chosen in SelectedFilter, ignoring
        /// case by upper-casing both sides. The localized "Name" label selects Name, "Id" selects
        /// ShortName, and any other value, including the initial empty string, leaves the list
        /// unchanged. Nodes whose chosen field is null are dropped. With an empty TextToFilter,
        /// Contains("") is true, so only those null-valued nodes are removed. Each call filters the
        /// current list, so a call with "AB" followed by one with "C" keeps only names containing
        /// both.
        /// </summary>
        public void FilterAppliancesByName()
        {
            // The label is read again at call time, so it only matches while the entry in Filters
            // was built in the same language.
            if (SelectedFilter == ZalraNiaSettings.Lang.ReadValue("Name"))
            {
                ItemsToPrint = ItemsToPrint.Where(d => (d.Name != null && d.Name.ToUpper().Contains(TextToFilter.ToUpper()))).ToList();
            }
            else if (SelectedFilter == "Id")
            {
                // Matching on Id uses ShortName, with the same upper-case substring test as the
                // Name branch.
                ItemsToPrint = ItemsToPrint.Where(d => (d.ShortName != null && d.ShortName.ToUpper().Contains(TextToFilter.ToUpper()))).ToList();
            }
        }

        /// <summary>
        /// Returns a new list of the node's tests to print. With PrintLastTestOnly on, it takes the
        /// single latest test by Date; otherwise it takes every test dated from DateFrom to DateTo,
        /// both ends included. The evaluation option and then the inspector choice narrow that
        /// list. Example: tests at 10:00 and 14:00 on one day, FilterChecked set to PASSED, and
        /// only the 10:00 test passing. Last-only picks the 14:00 test, the PASSED step removes it,
        /// and the result is empty; there is no fallback to the earlier test.
        /// </summary>
        public List<Test> FilterResults(Tree node)
        {
            List<Test> TestList = new List<Test>();

            // A node with no tests goes to the date branch, which then finds nothing.
            if (PrintLastTestOnly && node.Tests.Count > 0)
            {
                // OrderBy is stable, so when several tests share the latest Date, the one listed
                // last in node.Tests is picked.
                Test lt = node.Tests.OrderBy(x => x.Date).LastOrDefault();
                if (lt != null)
                    TestList.Add(lt);
            }
            else
            {
                // DateTo is stored as 23:59:59 of its day, so tests at any time up to then on that
                // day are kept. DateFrom keeps the time it was set with, so the Tree constructor's
                // start one year back counts from the current time of day on that earlier date.
                List<Test> tests = node.Tests.Where(t => (t.Date >= DateFrom && t.Date <= DateTo)).ToList();
                if (tests != null && tests.Count > 0)
                    TestList.AddRange(tests);
            }

            // ALL matches neither check and keeps every evaluation.
            if (FilterChecked == FilterOption.PASSED)
                TestList = TestList.Where(t => (t.Evaluation == Evaluation.PASS)).ToList();
            if (FilterChecked == FilterOption.FAILED)
                TestList = TestList.Where(t => (t.Evaluation == Evaluation.FAIL)).ToList();

            // Either the localized "all inspectors" label or an empty selection switches the
            // inspector filter off.
            string prop = ZalraNiaSettings.Lang.ReadValue("ReportGrid", "AllInspector");
            if (SelectedInspector != prop && !String.IsNullOrEmpty(SelectedInspector))
            {
                // Exact, case-sensitive comparison with the inspector's Name, which is the same
                // text AddInspectors put in the choice list.
                TestList = TestList.Where(t => t.Inspector.Name.Equals(SelectedInspector)).ToList();
            }

            return TestList;
        }


        // ----
        // ---- Component PROPERTIES
        // ----

        public     string   SelectLanguage           { get { return ZalraNiaSettings.Lang.ReadValue("Translations", "SelectLang");              } }
        /// <summary>
        /// Each label is read from the language provider on every get, so it shows the current
        /// language whenever a binding reads it again; none of these properties raise
        /// PropertyChanged themselves.
        /// </summary>
        public     string   PreviewQuit              { get { return ZalraNiaSettings.Lang.ReadValue("PatReport", "ClosePreview");               } }
        public     string   AutoZoomPreview          { get { return ZalraNiaSettings.Lang.ReadValue("PatReport", "AutoZoomPreview");            } }
        public     string   ZoomInPreview            { get { return ZalraNiaSettings.Lang.ReadValue("PatReport", "ZoomInPreview");              } }
        public     string   ZoomOutPreview           { get { return ZalraNiaSettings.Lang.ReadValue("PatReport", "ZoomOutPreview");             } }
        public     string   NextPagePreview          { get { return ZalraNiaSettings.Lang.ReadValue("PatReport", "NextPagePreview");            } }
        public     string   PreviousPagePreview      { get { return ZalraNiaSettings.Lang.ReadValue("PatReport", "PreviousPagePreview");        } }

        /// <summary>
        /// Tooltip text from the ToolTips section, read on every get like the labels above.
        /// </summary>
        public string ZoomInToolTip
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ZoomInToolTip"); }
        }

        public string ZoomOutToolTip
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "ZoomOutToolTip"); }
        }

        public string QuitPreviewToolTip
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "QuitPreviewToolTip"); }
        }

        public string AutoZoomPreviewToolTip
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "AutoZoomPreviewToolTip"); }
        }

        public string NextPagePreviewToolTip
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "NextPagePreviewToolTip"); }
        }

        public string PreviousPagePreviewToolTip
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "PreviousPagePreviewToolTip"); }
        }

        /// <summary>
        /// Plain flag with no change notification, so setting it from code does not update
        /// bindings.
        /// </summary>
        public bool IsLangOptionsOpened
        {
            get { return _isLangOptionsOpened; }
            set
            {
                _isLangOptionsOpened = value;
            }
        }

        /// <summary>
        /// Starts as the list from LanguageResource.GetAvailableLanguages, assigned in
        /// InitializeFields.
        /// </summary>
        public List<LanguageResource> AvailableLanguages
        {
            get { return _availableLanguages; }
            set { _availableLanguages = value; RaisePropertyChanged("AvailableLanguages"); }
        }

        /// <summary>
        /// Setting this only stores the value and notifies; it does not change IsChecked on any
        /// language or the stored language setting.
        /// </summary>
        public LanguageResource SelectedLang
        {
            get { return _selectedLang; }
            set { _selectedLang = value; RaisePropertyChanged("SelectedLang"); }
        }

        // -------------------------------------------------------------

        public bool IsDemo
        {
            // Reads Registration.IsDemo on every get, with no notification.
            get { return Registration.IsDemo; }
        }

        // -------------------------------------------------------------

        public bool PrintLogo
        {
            // Reads the application's PrintLogo setting each time it is accessed.
            get { return Properties.Settings.Default.PrintLogo; }
        }

        // -------------------------------------------------------------

        public string Logo
        {
            // Returns the configured logo path; if that is null or empty, it returns a WPF pack
            // URI to the logo image built into the application. Either way the result is a string
            // that the caller must treat as a file path or a URI.
            get
            {
                string path = Properties.Settings.Default.LogoPath;
                if (String.IsNullOrEmpty(path))
                {
                    return "pack://application:,,,/View/Images/logo.png";
                }
                else
                {
                    return path;
                }
            }
        }

        // -------------------------------------------------------------

        public Tree Customer
        {
            // The node the report is built for; the Tree constructor assigns the field directly,
            // so no PropertyChanged is raised at construction.
            get { return _customer; }
            set
            {
                _customer = value;
                RaisePropertyChanged("Customer");
            }
        }

        // -------------------------------------------------------------

        public ReportBaseViewModel(Tree Customer)
            : this()
        {
            // By this point this() has already run InitializeFields and opened the settings
            // database. DateFrom is exactly one year before now, including the time of day.
            DateFrom      = DateTime.Now.AddYears(-1);
            // This is already the end-of-day value; the DateTo setter normalizes it again to
            // 23:59:59 of today, which gives the same result.
            DateTo        = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            _customer     = Customer;
        }

        // -------------------------------------------------------------

        public bool PrintLastTestOnly
        {
            get
            {
                return _printLastTestOnly;
            }
            set
            {
                _printLastTestOnly = value;
                RaisePropertyChanged("PrintLastTestOnly");
                // AllowDateSelection is derived from this flag, so its change is announced here as
                // well, keeping bindings to both properties in step.
                RaisePropertyChanged("AllowDateSelection");
            }
        }

        // -------------------------------------------------------------

        public bool IncludeChilds
        {
            get
            {
                return _includeChilds;
            }
            set
            {
                _includeChilds = value;
                RaisePropertyChanged("IncludeChilds");
            }
        }

        // -------------------------------------------------------------

        public bool AllowDateSelection
        {
            // Inverse of PrintLastTestOnly. Setting it writes the negated value through
            // PrintLastTestOnly, which already raises both notifications, so AllowDateSelection is
            // announced twice.
            get
            {
                return !PrintLastTestOnly;
            }
            set
            {
                PrintLastTestOnly = !value;
                RaisePropertyChanged("AllowDateSelection");
            }
        }

        // -------------------------------------------------------------

        public object PatDocument
        {
            // Typed as object, so any document type can be stored here and readers must cast it.
            get { return _patDocument; }
            set
            {
                _patDocument = value;
                RaisePropertyChanged("PatDocument");
            }
        }

        // -------------------------------------------------------------

        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set { _dateFrom = value; RaisePropertyChanged("DateFrom"); }
        }

        // -------------------------------------------------------------

        public DateTime DateTo
        {
            get { return _dateTo; }
            set
            {
                // Keeps only the date part and moves it to 23:59:59, so the range covers the whole
                // chosen day; for example, a value at 08:15 is stored as 23:59:59 of the same day.
                _dateTo = value.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                RaisePropertyChanged("DateTo");
            }
        }

        // -------------------------------------------------------------

        public ReportBaseViewModel()
        {
            // Order: InitializeFields, then the tooltip model, then the settings database. The
            // Settings*C properties therefore work only after the constructor returns.
            InitializeFields();
            ToolTipViewModel = new ToolTipViewModel();

            _settingDB = SettingsDBContext.GetSettingsContext();
        }

        // -------------------------------------------------------------

        public RelayCommand<Object> OnPrintRequest
        {
            get { return _OnPrintRequest; }
            set
            {
                // This is a reference comparison, so assigning the current command again raises no
                // notification.
                if (_OnPrintRequest != value)
                {
                    _OnPrintRequest = value;
                    RaisePropertyChanged("OnPrintRequest");
                }
            }
        }

        // -------------------------------------------------------------

        public RelayCommand<Object> OnRenderRequest
        {
            get { return _OnRenderRequest; }
            set
            {
                if (_OnRenderRequest != value)
                {
                    _OnRenderRequest = value;
                    RaisePropertyChanged("OnRenderRequest");
                }
            }
        }

        private void ChoosePropAction(object x)
        {
        }

        // -------------------------------------------------------------

        public ICommand OnChooseProperties
        {
            // Each read builds a new command that passes its parameter to ChoosePropAction, so a
            // value assigned through the setter only lasts until the next read.
            get
            {
                _OnChooseProperties = new RelayCommand<Object>(x => { ChoosePropAction(x); });
                return _OnChooseProperties;
            }
            set
            {
                if (_OnChooseProperties != value)
                {
                    _OnChooseProperties = value;
                    RaisePropertyChanged("OnChooseProperties");
                }
            }
        }

        // -------------------------------------------------------------
        public bool Visibility
        {
            // In this class it is only set through VisiblePreviewButtons; every set raises
            // PropertyChanged, even when the value has not changed.
            get { return _Vivibility; }
            set
            {
                _Vivibility = value;
                RaisePropertyChanged("Visibility");
            }
        }

        // -------------------------------------------------------------

        public ICommand ZoomInCommand
        {
            get
            {
                // A new command is created on every read; running it sets Visibility to true.
                _zoomInCommand = new RelayCommand<Object>(x => {
                    VisiblePreviewButtons(true);
                });

                return _zoomInCommand;
            }
        }

        // -------------------------------------------------------------

        private void VisiblePreviewButtons(bool visible)
        {
            // The single place where the render, zoom-in and hide commands change Visibility.
            this.Visibility = visible;
        }

        // -------------------------------------------------------------

        public ICommand HidePreviewIcons
        {
            get
            {
                // Each read returns a fresh command that sets Visibility to false, so a command
                // assigned through the setter is replaced at the next read.
                _hidePreviewIcons = new RelayCommand<Object>(x =>
                {
                    VisiblePreviewButtons ( false );
                });

                return _hidePreviewIcons;
            }
            set
            {
                _hidePreviewIcons = value;
            }
        }

        /// <summary>
        /// Filled by AddInspectors; the first entry is the localized "all inspectors" label.
        /// </summary>
        public List<string> Inspectors
        {
            get { return inspectors; }
            set { inspectors = value; RaisePropertyChanged("Inspectors"); }
        }

        public List<string> Filters
        {
            get { return filters; }
            // Unlike the other list properties, this setter raises no PropertyChanged.
            set { filters = value; }
        }

        /// <summary>
        /// FilterAppliancesByName reads this at call time; setting it does not trigger any
        /// filtering.
        /// </summary>
        public string TextToFilter
        {
            get { return textToFilter; }
            set { textToFilter = value; RaisePropertyChanged("TextToFilter"); }
        }

        /// <summary>
        /// Must equal "Id" or the localized "Name" label for FilterAppliancesByName to filter
        /// anything.
        /// </summary>
        public string SelectedFilter
        {
            get { return selectedFilter; }
            set { selectedFilter = value; RaisePropertyChanged("SelectedFilter"); }
        }

        /// <summary>
        /// An empty value or the localized "all inspectors" label switches off the inspector filter
        /// in FilterResults.
        /// </summary>
        public string SelectedInspector
        {
            get { return selectedInspector; }
            set { selectedInspector = value; RaisePropertyChanged("SelectedInspector"); }
        }

         public FilterOption FilterChecked
        {
            get { return filterChecked; }
            set { filterChecked = value; RaisePropertyChanged("FilterChecked"); }
        }

        /// <summary>
        /// Both commands call this: the render command with (true, false) and the print command
        /// with (false, true). It does nothing in this class.
        /// </summary>
        protected virtual void PrepareDocument(bool preview, bool print)
        {
        }


        /// <summary>
        /// Returns an empty string in this class.
        /// </summary>
        protected virtual string GetRaportIndex()
        {
            return "";
        }

        /// <summary>
        /// The print command calls this right after PrepareDocument; it does nothing in this class.
        /// </summary>
        protected virtual void AddRaportIndex()
        {

        }

        /// <summary>
        /// One slot per report column, indices 0 to 16; each slot holds either a column label or an
        /// empty string.
        /// </summary>
        private String[] _settings = new String[17];

        /// <summary>
        /// Returns the array itself, not a copy, so later getter reads or a Checking call change
        /// what any holder of this array sees.
        /// </summary>
        public virtual String[] SelectedColumnLabels
        {
            get { return _settings; }
        } 


        /// <summary>
        /// Rebuilds SelectedColumnLabels from the database: all 17 slots are cleared, then every
        /// column flag is read, and each getter writes its own slot. Example: with only Id and
        /// Model checked, the array ends as "Id", three empty strings, "Model", then twelve empty
        /// strings. Each read is a separate database query, so one call makes 17 queries.
        /// </summary>
        public void Checking()
        {
            // Clearing first ensures no label from an earlier call survives; the loop bound
            // matches the array length of 17.
            for (int i=0; i < 17; i++) { _settings[i] = ""; }

            if (SettingsIdC == true) { }
            if (SettingsNameC == true) { }
            if (SettingsSerialNoC == true) { }
            if (SettingsProducerC == true) { }
            if (SettingsModelC == true) { }
            if (SettingsYearofproductionC == true) { }
            if (SettingsClassofprotectionC == true) { }
            if (SettingsCycleC == true) { }
            if (SettingsNominalcurrentC == true) { }
            if (SettingsNominalvoltageC == true) { }
            if (SettingsNominalpowerC == true) { }
            if (SettingsDescriptionC == true) { }
            if (SettingsDescription1C == true) { }
            if (SettingsDescription2C == true) { }
            if (SettingsDescription3C == true) { }
            if (SettingsSequenceIdC == true) { }
            if (SettingsFieldApprovedC == true) { }
        }

        /// <summary>
        /// Holds the last value read or written for the Id column; the getter overwrites it from
        /// the database on every read.
        /// </summary>
        private bool _settingsId;

        public bool SettingsIdC
        {
            get {

                // Expects a settings row with this key whose Value Boolean.Parse accepts, meaning
                // "True" or "False" in any letter case; the setter writes exactly those strings
                // through bool.ToString.
                _settingsId = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedId").FirstOrDefault().Value.ToString());
                // Slot 0 of SelectedColumnLabels belongs to Id. Each column property owns one fixed index from 0 to
                // 16, in the same order Checking reads them.
                if(_settingsId == true) {  _settings[0] = "Id"; }
                // An unchecked column clears its slot, so a label from an earlier read does not
                // remain.
                if(_settingsId == false) { _settings[0] = ""; }
                return _settingsId;
            }
            // Stores the flag as the row keyed "IsCheckedId", adding the row if it is missing and
            // updating it otherwise, then saves immediately. The label slot only changes on the
            // next getter read.
            set
            {
                _settingsId = value;
                var settingsid = _settingDB.Settings.Where(x => x.Key == "IsCheckedId").FirstOrDefault();

                // The first set of a column with no row creates that row, and from then on the
                // getter finds the key.
                if (settingsid == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedId", Value = _settingsId.ToString() });
                }
                else
                {
                    settingsid.Value = _settingsId.ToString();
                }

                // Saving inside the setter commits each toggle on its own, before PropertyChanged
                // prompts listeners to read the value again.
                _settingDB.SaveChanges();
                // A binding that reacts by reading SettingsIdC runs the getter, which refreshes
                // slot 0 from the row just saved.
                RaisePropertyChanged("SettingsIdC");
            }
        }

        private bool _settingsName;

        /// <summary>
        /// Slot 1, stored under "IsCheckedName"; the label is the literal "Name", not the localized
        /// text used in Filters.
        /// </summary>
        public bool SettingsNameC
        {
            get {

                _settingsName = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedName").FirstOrDefault().Value.ToString());
                if(_settingsName == true) { _settings[1] = "Name"; }
                if(_settingsName == false) { _settings[1] = ""; }
                return _settingsName;
            }
            set
            {
                _settingsName = value;
                var settingsname = _settingDB.Settings.Where(x => x.Key == "IsCheckedName").FirstOrDefault();

                if (settingsname == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedName", Value = _settingsName.ToString() });
                }
                else
                {
                    settingsname.Value = _settingsName.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsNameC");
            }
        }

        private bool _settingsSerialNo;

        /// <summary>
        /// Slot 2, with the label "Serial No." and the key "IsCheckedSerialNo"; it follows the same
        /// read, upsert and save steps as SettingsIdC.
        /// </summary>
        public bool SettingsSerialNoC
        {
            get {

                _settingsSerialNo = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedSerialNo").FirstOrDefault().Value.ToString());
                if(_settingsSerialNo == true) { _settings[2] = "Serial No."; }
                if(_settingsSerialNo == false) { _settings[2] = ""; }
                return _settingsSerialNo;
            }
            set
            {
                _settingsSerialNo = value;
                var settingsserialno = _settingDB.Settings.Where(x => x.Key == "IsCheckedSerialNo").FirstOrDefault();

                if (settingsserialno == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedSerialNo", Value = _settingsSerialNo.ToString() });
                }
                else
                {
                    settingsserialno.Value = _settingsSerialNo.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsSerialNoC");
            }
        }

        private bool _settingsProducer;

        /// <summary>
        /// Slot 3, stored under "IsCheckedProducer".
        /// </summary>
        public bool SettingsProducerC
        {
            get {

                _settingsProducer = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedProducer").FirstOrDefault().Value.ToString());
                if(_settingsProducer == true) { _settings[3] = "Producer"; }
                if(_settingsProducer == false) { _settings[3] = ""; }
                return _settingsProducer;
            }
            set
            {
                _settingsProducer = value;
                var settingsproducer = _settingDB.Settings.Where(x => x.Key == "IsCheckedProducer").FirstOrDefault();

                if (settingsproducer == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedProducer", Value = _settingsProducer.ToString() });
                }
                else
                {
                    settingsproducer.Value = _settingsProducer.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsProducerC");
            }
        }

        private bool _settingsModel;

        /// <summary>
        /// Slot 4, stored under "IsCheckedModel".
        /// </summary>
        public bool SettingsModelC
        {
            get {

                _settingsModel = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedModel").FirstOrDefault().Value.ToString());
                if(_settingsModel == true) { _settings[4] = "Model"; }
                if(_settingsModel == false) { _settings[4] = ""; }
                return _settingsModel;
            }
            set
            {
                _settingsModel = value;
                var settingsmodel = _settingDB.Settings.Where(x => x.Key == "IsCheckedModel").FirstOrDefault();

                if (settingsmodel == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedModel", Value = _settingsModel.ToString() });
                }
                else
                {
                    settingsmodel.Value = _settingsModel.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsModelC");
            }
        }

        private bool _settingsYearofproduction;

        /// <summary>
        /// Slot 5. The property name is spelled "Yearofproduction" while the key is
        /// "IsCheckedYearOfProduction"; PropertyChanged uses the property name and the database
        /// uses the key, so the two must not be swapped.
        /// </summary>
        public bool SettingsYearofproductionC
        {
            get {

                _settingsYearofproduction = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedYearOfProduction").FirstOrDefault().Value.ToString());
                if(_settingsYearofproduction == true) { _settings[5] = "Year of production"; }
                if(_settingsYearofproduction == false) { _settings[5] = ""; }
                return _settingsYearofproduction;
            }
            set
            {
                _settingsYearofproduction = value;
                var settingsyearofproduction = _settingDB.Settings.Where(x => x.Key == "IsCheckedYearOfProduction").FirstOrDefault();

                if (settingsyearofproduction == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedYearOfProduction", Value = _settingsYearofproduction.ToString() });
                }
                else
                {
                    settingsyearofproduction.Value = _settingsYearofproduction.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsYearofproductionC");
            }
        }

        private bool _settingsClassofprotectiond;

        /// <summary>
        /// Slot 6; the backing field name ends in an extra "d", and the key is
        /// "IsCheckedClassOfProtection".
        /// </summary>
        public bool SettingsClassofprotectionC
        {
            get {

                _settingsClassofprotectiond = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedClassOfProtection").FirstOrDefault().Value.ToString());
                if(_settingsClassofprotectiond == true) { _settings[6] = "Class of protection"; }
                if(_settingsClassofprotectiond == false) { _settings[6] = ""; }
                return _settingsClassofprotectiond;
            }
            set
            {
                _settingsClassofprotectiond = value;
                var settingsclassofprotection = _settingDB.Settings.Where(x => x.Key == "IsCheckedClassOfProtection").FirstOrDefault();

                if (settingsclassofprotection == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedClassOfProtection", Value = _settingsClassofprotectiond.ToString() });
                }
                else
                {
                    settingsclassofprotection.Value = _settingsClassofprotectiond.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsClassofprotectionC");
            }
        }

        private bool _settingsCycle;
        /// <summary>
        /// Slot 7, stored under "IsCheckedCycle".
        /// </summary>
        public bool SettingsCycleC
        {
            get {

                _settingsCycle = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedCycle").FirstOrDefault().Value.ToString());
                if(_settingsCycle == true) { _settings[7] = "Cycle"; }
                if(_settingsCycle == false) { _settings[7] = ""; }
                return _settingsCycle;
            }
            set
            {
                _settingsCycle = value;
                var settingscycle = _settingDB.Settings.Where(x => x.Key == "IsCheckedCycle").FirstOrDefault();

                if (settingscycle == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedCycle", Value = _settingsCycle.ToString() });
                }
                else
                {
                    settingscycle.Value = _settingsCycle.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsCycleC");
            }
        }

        private bool _settingsNominalcurrent;

        /// <summary>
        /// Slot 8, stored under "IsCheckedNominalCurrent".
        /// </summary>
        public bool SettingsNominalcurrentC
        {
            get {

                _settingsNominalcurrent = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedNominalCurrent").FirstOrDefault().Value.ToString());
                if(_settingsNominalcurrent == true) { _settings[8] = "Nominal current"; }
                if(_settingsNominalcurrent == false) { _settings[8] = ""; }
                return _settingsNominalcurrent;
            }
            set
            {
                _settingsNominalcurrent = value;
                var settingsnominalcurrent = _settingDB.Settings.Where(x => x.Key == "IsCheckedNominalCurrent").FirstOrDefault();

                if (settingsnominalcurrent == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedNominalCurrent", Value = _settingsNominalcurrent.ToString() });
                }
                else
                {
                    settingsnominalcurrent.Value = _settingsNominalcurrent.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsNominalcurrentC");
            }
        }

        private bool _settingsNominalvoltage;

        /// <summary>
        /// Slot 9, stored under "IsCheckedNominalVoltage".
        /// </summary>
        public bool SettingsNominalvoltageC
        {
            get {

                _settingsNominalvoltage = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedNominalVoltage").FirstOrDefault().Value.ToString());
                if(_settingsNominalvoltage == true) { _settings[9] = "Nominal voltage"; }
                if(_settingsNominalvoltage == false) { _settings[9] = ""; }
                return _settingsNominalvoltage;
            }
            set
            {
                _settingsNominalvoltage = value;
                var settingsnominalvoltage = _settingDB.Settings.Where(x => x.Key == "IsCheckedNominalVoltage").FirstOrDefault();

                if (settingsnominalvoltage == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedNominalVoltage", Value = _settingsNominalvoltage.ToString() });
                }
                else
                {
                    settingsnominalvoltage.Value = _settingsNominalvoltage.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsNominalvoltageC");
            }
        }

        private bool _settingsNominalpower;

        /// <summary>
        /// Slot 10, stored under "IsCheckedNominalPower".
        /// </summary>
        public bool SettingsNominalpowerC
        {
            get {

                _settingsNominalpower = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedNominalPower").FirstOrDefault().Value.ToString());
                if(_settingsNominalpower == true) { _settings[10] = "Nominal power"; }
                if(_settingsNominalpower == false) { _settings[10] = ""; }
                return _settingsNominalpower;
            }
            set
            {
                _settingsNominalpower = value;
                var settingsnominalpower = _settingDB.Settings.Where(x => x.Key == "IsCheckedNominalPower").FirstOrDefault();

                if (settingsnominalpower == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedNominalPower", Value = _settingsNominalpower.ToString() });
                }
                else
                {
                    settingsnominalpower.Value = _settingsNominalpower.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsNominalpowerC");
            }
        }

        private bool _settingsDescription;

        /// <summary>
        /// Slot 11, the first of four description columns; slots 12 to 14 follow for Description 1
        /// to 3.
        /// </summary>
        public bool SettingsDescriptionC
        {
            get {

                _settingsDescription = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedDescription").FirstOrDefault().Value.ToString());
                if(_settingsDescription == true) { _settings[11] = "Description"; }
                if(_settingsDescription == false) { _settings[11] = ""; }
                return _settingsDescription;
            }
            set
            {
                _settingsDescription = value;
                var settingsdescription = _settingDB.Settings.Where(x => x.Key == "IsCheckedDescription").FirstOrDefault();

                if (settingsdescription == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedDescription", Value = _settingsDescription.ToString() });
                }
                else
                {
                    settingsdescription.Value = _settingsDescription.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsDescriptionC");
            }
        }

        private bool _settingsDescription1;

        /// <summary>
        /// Slot 12, stored under "IsCheckedDescription1".
        /// </summary>
        public bool SettingsDescription1C
        {
            get {

                _settingsDescription1 = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedDescription1").FirstOrDefault().Value.ToString());
                if(_settingsDescription1 == true) { _settings[12] = "Description 1"; }
                if(_settingsDescription1 == false) { _settings[12] = ""; }
                return _settingsDescription1;
            }
            set
            {
                _settingsDescription1 = value;
                var settingsdescription1 = _settingDB.Settings.Where(x => x.Key == "IsCheckedDescription1").FirstOrDefault();

                if (settingsdescription1 == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedDescription1", Value = _settingsDescription1.ToString() });
                }
                else
                {
                    settingsdescription1.Value = _settingsDescription1.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsDescription1C");
            }
        }

        private bool _settingsDescription2;

        /// <summary>
        /// Slot 13, stored under "IsCheckedDescription2".
        /// </summary>
        public bool SettingsDescription2C
        {
            get {

                _settingsDescription2 = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedDescription2").FirstOrDefault().Value.ToString());
                if(_settingsDescription2 == true) { _settings[13] = "Description 2"; }
                if(_settingsDescription2 == false) { _settings[13] = ""; }
                return _settingsDescription2;
            }
            set
            {
                _settingsDescription2 = value;
                var settingsdescription2 = _settingDB.Settings.Where(x => x.Key == "IsCheckedDescription2").FirstOrDefault();

                if (settingsdescription2 == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedDescription2", Value = _settingsDescription2.ToString() });
                }
                else
                {
                    settingsdescription2.Value = _settingsDescription2.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsDescription2C");
            }
        }

        private bool _settingsDescription3;

        /// <summary>
        /// Slot 14, stored under "IsCheckedDescription3".
        /// </summary>
        public bool SettingsDescription3C
        {
            get {

                _settingsDescription3 = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedDescription3").FirstOrDefault().Value.ToString());
                if(_settingsDescription3 == true) { _settings[14] = "Description 3"; }
                if(_settingsDescription3 == false) { _settings[14] = ""; }
                return _settingsDescription3;
            }
            set
            {
                _settingsDescription3 = value;
                var settingsdescription3 = _settingDB.Settings.Where(x => x.Key == "IsCheckedDescription3").FirstOrDefault();

                if (settingsdescription3 == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedDescription3", Value = _settingsDescription3.ToString() });
                }
                else
                {
                    settingsdescription3.Value = _settingsDescription3.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsDescription3C");
            }
        }

        private bool _settingsSequenceId;

        /// <summary>
        /// Slot 15; its label "SequenceId" has no space, unlike the other multi-word labels.
        /// </summary>
        public bool SettingsSequenceIdC
        {
            get {

                _settingsSequenceId = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedSequenceId").FirstOrDefault().Value.ToString());
                if(_settingsSequenceId == true) { _settings[15] = "SequenceId"; }
                if(_settingsSequenceId == false) { _settings[15] = ""; }
                return _settingsSequenceId;
            }
            set
            {
                _settingsSequenceId = value;
                var settingssequenceid = _settingDB.Settings.Where(x => x.Key == "IsCheckedSequenceId").FirstOrDefault();

                if (settingssequenceid == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedSequenceId", Value = _settingsSequenceId.ToString() });
                }
                else
                {
                    settingssequenceid.Value = _settingsSequenceId.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsSequenceIdC");
            }
        }

        private bool _settingsFieldApproved;

        /// <summary>
        /// Slot 16, the highest index the 17-entry array allows, so any further column needs a
        /// larger array and a longer loop in Checking.
        /// </summary>
        public bool SettingsFieldApprovedC
        {
            get {

                _settingsFieldApproved = Boolean.Parse(_settingDB.Settings.Where(x => x.Key == "IsCheckedFieldApproved").FirstOrDefault().Value.ToString());
                if(_settingsFieldApproved == true) { _settings[16] = "FieldApproved"; }
                if(_settingsFieldApproved == false) { _settings[16] = ""; }
                return _settingsFieldApproved;
            }
            set
            {
                _settingsFieldApproved = value;
                var settingsfieldapproved = _settingDB.Settings.Where(x => x.Key == "IsCheckedFieldApproved").FirstOrDefault();

                if (settingsfieldapproved == null)
                {
                    _settingDB.Settings.Add(new Setting() { Key = "IsCheckedFieldApproved", Value = _settingsFieldApproved.ToString() });
                }
                else
                {
                    settingsfieldapproved.Value = _settingsFieldApproved.ToString();
                }

                _settingDB.SaveChanges();
                RaisePropertyChanged("SettingsFieldApprovedC");
            }
        }
        
    }
}
