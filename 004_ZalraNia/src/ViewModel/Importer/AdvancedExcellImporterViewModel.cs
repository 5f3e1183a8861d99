/*
 * Backs the screen that maps spreadsheet columns for an import. The constructor reads the file's
 * column names through ExcellImporter and loads the test types from the settings.
 * ScanForKnownColumnNames then fills the customer and device column choices using
 * ColumnMappingEngine for the current language. CustomerImporterViewModel and
 * DeviceImporterViewModel hold the chosen columns plus extra fields edited through commands.
 * TestRows holds the per-test mappings.
 */
using ZalraNia.Model.DatabaseEngine.Import;
using ZalraNia.Model.SettingsProvider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ZalraNia.ViewModel.Importer
{
    public class AdvancedExcellImporterViewModel : ModalViewModel
    {

        /// <summary>
        /// The importer is only used in the constructor, to read the column names.
        /// </summary>
        ExcellImporter _importer;
        /// <summary>
        /// Set once in the constructor to the path the columns were read from.
        /// </summary>
        public string DocumentPath { get;private set; }

        private CustomerImporterViewModel _customerViewModel;
        public CustomerImporterViewModel CustomerViewModel
        {
            get{return _customerViewModel;}
            // The constructor assigns the backing field directly; this setter raises the change
            // notification for later replacements.
            private set { _customerViewModel = value; RaisePropertyChanged("CustomerViewModel"); }
        }

        private DeviceImporterViewModel _deviceViewModel;
        public DeviceImporterViewModel DeviceViewModel
        {
            get { return _deviceViewModel; }
            private set { _deviceViewModel = value; RaisePropertyChanged("DeviceViewModel"); }
        }



        public AdvancedExcellImporterViewModel(string Path)
        {
            
            _customerViewModel = new CustomerImporterViewModel();
            _deviceViewModel = new DeviceImporterViewModel();

            _importer = new ExcellImporter();

            // The result may be null; ScanForKnownColumnNames checks for that before using it.
            _availableColumns = _importer.GetColumns(Path);

            _availableTests = new ObservableCollection<string>(ZalraNiaSettings.GenerateTestTypes());

            DocumentPath = Path;

            // Must run last, because it needs both the column list and the two sub view models.
            ScanForKnownColumnNames();
            
        }

        /// <summary>
        /// Each column is checked for customer and for device separately, so one column can be
        /// assigned to both. An unselected match whose id is a known slot fills that slot, and a
        /// later column with the same id overwrites an earlier one. A selected match is appended to
        /// AdditionalFields. Ids with no slot are ignored.
        /// </summary>
        private void ScanForKnownColumnNames()
        {
            ColumnMappingEngine mapper = new ColumnMappingEngine(ZalraNiaSettings.Lang.CurrentLang);

            if (_availableColumns != null)
			    foreach (var item in _availableColumns)
			    {

                    bool selected = false;
                    string id = string.Empty;

                    // CUSTOMER
                    if (mapper.IsCustomerDescription(item,out selected,out id))
                    {
                        if (!selected)
                        {
                            switch (id)
                            {
                                case "Name":
                                   _customerViewModel.NameColumn = item;
                                    break;
                                case "Id":
                                   _customerViewModel.IdColumn = item;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                            _customerViewModel.AdditionalFields.Add(item);
                    }

                    // DEVICE
                    if (mapper.IsDeviceDescription(item, out selected, out id))
                    {
                        if (!selected)
                        {
                            switch (id)
                            {
                                case "Name":
                                    _deviceViewModel.NameColumn = item;
                                    break;
                                case "Id":
                                    _deviceViewModel.IdColumn = item;
                                    break;
                                case "Cycle":
                                    _deviceViewModel.CycleColumn = item;
                                    break;
                                case "SequenceId":
                                    _deviceViewModel.SequenceIdColumn = item;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                            _deviceViewModel.AdditionalFields.Add(item);
                    }
			    }
        }
        

        private List<string> _availableColumns;
        public List<string> AvailableColumns
        {
            get{return _availableColumns;}
            // Replacing the list does not run the scan again, so the existing column choices stay
            // as they were.
            set { _availableColumns = value; RaisePropertyChanged("AvailableColumns"); }
        }

        private ObservableCollection<string> _availableTests;
        public ObservableCollection<string> AvailableTests
        {
            get { return _availableTests; }
            set { _availableTests = value; RaisePropertyChanged("AvailableTests"); }
        }

        /// <summary>
        /// The user's test mappings: which columns hold each test's value, limits and evaluation.
        /// </summary>
        private ObservableCollection<TestRowImporterViewModel> _testRows = new ObservableCollection<TestRowImporterViewModel>();
        /// <summary>
        /// Get-only; rows are added or removed through the collection itself, and this class adds
        /// none.
        /// </summary>
        public ObservableCollection<TestRowImporterViewModel> TestRows
        {
            get { return _testRows; }
        }



   

    

        #region ui labels
		
		public string IdLabel { get{return "ID";}}
        /// <summary>
        /// Labels are read from Lang on every get. They raise no change notification, so a bound
        /// label shows a new language only when its binding reads it again.
        /// </summary>
        public string NameLabel { get { return ZalraNiaSettings.Lang.ReadValue("TemplateEditor", "Name"); } }
        public string CycleLabel { get { return ZalraNiaSettings.Lang.ReadValue("Cycle"); } }

        public string AdditionalInfomrationLabel { get { return ZalraNiaSettings.Lang.ReadValue("ImportGrid","AdditionalInfomrationLabel"); } }

        public string CustomerToolTip { get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "CustomerToolTip"); } }

        public string DeviceToolTip { get { return ZalraNiaSettings.Lang.ReadValue("ToolTips", "DeviceToolTip"); } }

        #endregion

        public string SequenceIdLabel { get { return ZalraNiaSettings.Lang.ReadValue("SequenceId"); } }
    }


    /// <summary>
    /// Holds the chosen ID and name column names, plus extra columns to import as additional
    /// fields.
    /// </summary>
    public class CustomerImporterViewModel : ObservableObject
    {
        private string _idColumn;
        public string IdColumn 
        {
            get{return _idColumn;}
            set { _idColumn = value; RaisePropertyChanged("IdColumn"); }
        }

        private string _nameColumn;
        public string NameColumn
        {
            get { return _nameColumn; }
            set { _nameColumn = value; RaisePropertyChanged("NameColumn"); }
        }


        private ObservableCollection<string> _additionalFields;
        public ObservableCollection<string> AdditionalFields
        {
            get {return _additionalFields;}
        }

        public CustomerImporterViewModel()
        {
            _additionalFields = new ObservableCollection<string>();

            // Adds the parameter's string form if it is not empty; duplicates are allowed. The
            // remove command deletes one matching entry, and only if it is present.
            _onAddAdditionalField = new RelayCommand<object>(x => 
            {
                if (x != null && !string.IsNullOrEmpty(x.ToString()))
                {
                    this.AdditionalFields.Add(x.ToString());
                }
            });

            _onRemoveAdditionalField = new RelayCommand<object>(x =>
            {
                if (x != null && !string.IsNullOrEmpty(x.ToString()) && _additionalFields.Contains(x.ToString()))
                {
                    _additionalFields.Remove(x.ToString());
                }
            });
        }

        protected RelayCommand<object> _onAddAdditionalField;
        public System.Windows.Input.ICommand OnAddAdditionalField { get { return _onAddAdditionalField; } }

        protected RelayCommand<object> _onRemoveAdditionalField;
        public System.Windows.Input.ICommand OnRemoveAdditionalField { get { return _onRemoveAdditionalField; } }
    }

    /// <summary>
    /// Adds the cycle and sequence ID columns and inherits the additional-field commands.
    /// </summary>
    public class DeviceImporterViewModel : CustomerImporterViewModel
    {
        private string _cycleColumn;
        public string CycleColumn
        {
            get { return _cycleColumn; }
            set { _cycleColumn = value; RaisePropertyChanged("CycleColumn"); }
        }

        private string _sequenceIdColumn;

        public string SequenceIdColumn
        {
            get { return _sequenceIdColumn; }
            set { _sequenceIdColumn = value; RaisePropertyChanged("SequenceIdColumn"); }
        }
        
        
    }


    /// <summary>
    /// Each property holds a column name from the spreadsheet and raises a change notification when
    /// set.
    /// </summary>
    public class TestRowImporterViewModel : ObservableObject
    {
        private string _testName;
        public string TestName
        {
            get { return _testName; }
            set { _testName= value; RaisePropertyChanged("TestName"); }
        }

        private string _valueColumn;
        public string ValueColumn
        {
            get { return _valueColumn; }
            set { _valueColumn = value; RaisePropertyChanged("ValueColumn"); }
        }

        private string _limitMinColumn;
        public string LimitMinColumn
        {
            get { return _limitMinColumn; }
            set { _limitMinColumn = value; RaisePropertyChanged("LimitMinColumn"); }
        }

        private string _limitMaxColumn;
        public string LimitMaxColumn
        {
            get { return _limitMaxColumn; }
            set { _limitMaxColumn = value; RaisePropertyChanged("LimitMaxColumn"); }
        }

        private string _evaluationColumn;
        public string EvaluationColumn
        {
            get { return _evaluationColumn; }
            set { _evaluationColumn = value; RaisePropertyChanged("EvaluationColumn"); }
        }

    }
}
