/*
 * Holds the state of the test-result import view: the grid rows, the tester's name and serial
 * number, and the names of the XML fields chosen as customer and appliance id and name. Assigning
 * XmlFields guesses each of those four choices from the field names, and the column headers come
 * from the language settings. Every settable property raises PropertyChanged on assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ZalraNia.View;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Model danych dla widoku odpowiadającemu za import wyników badań
    /// </summary>
    public class ImportViewModel : ModalViewModel
    {

        /// <summary>
        /// Replacing the whole collection raises TestRows; changes inside it are reported by the
        /// ObservableCollection itself.
        /// </summary>
        private ObservableCollection<GridRowViewModel> _testRows;

        public ObservableCollection<GridRowViewModel> TestRows
        {
            get
            {
                return _testRows;
            }
            set
            {
                _testRows = value;
                RaisePropertyChanged("TestRows");
            }
        }

        private List<string> _xmlFields;

        public List<string> XmlFields
        {
            get
            {
                return _xmlFields;
            }
            set
            {
                _xmlFields = value;
                // Each choice takes the first field, in list order, whose name contains both
                // substrings, matched case-sensitively. For example, ["CustomerId",
                // "CustomerName", "DeviceId"] sets CustomerNameField to CustomerName,
                // CustomerIdField to CustomerId and ApplianceIdField to DeviceId, and leaves
                // ApplianceNameField as it was. When nothing matches, the earlier choice stays,
                // and a null list throws ArgumentNullException in Where.
                string val = _xmlFields.Where(c => c.Contains("Customer") && c.Contains("Name")).FirstOrDefault();
                if (!string.IsNullOrEmpty(val))
                {
                    CustomerNameField = val;
                }
                val = _xmlFields.Where(c => c.Contains("Customer") && c.Contains("Id")).FirstOrDefault();
                if (!string.IsNullOrEmpty(val))
                {
                    CustomerIdField = val;
                }
                // Device and Appliance are accepted alike, so a file using either naming fills the
                // appliance fields.
                val = _xmlFields.Where(c => (c.Contains("Device") || c.Contains("Appliance")) && c.Contains("Id")).FirstOrDefault();
                if(!string.IsNullOrEmpty(val))
                {
                    ApplianceIdField = val;
                }
                val = _xmlFields.Where(c => (c.Contains("Device") || c.Contains("Appliance")) && c.Contains("Name")).FirstOrDefault();
                if (!string.IsNullOrEmpty(val))
                {
                    ApplianceNameField = val;
                }
                RaisePropertyChanged("XmlFields");
            }
        }

        private string _customerIdField;

        public string CustomerIdField
        {
            get
            {
                return _customerIdField;
            }
            set
            {
                _customerIdField = value;
                RaisePropertyChanged("CustomerIdField");
            }
        }

        private string _customerNameField;

        public string CustomerNameField
        {
            get
            {
                return _customerNameField;
            }
            set
            {
                _customerNameField = value;
                RaisePropertyChanged("CustomerNameField");
            }
        }

        private string _applianceNameField;

        public string ApplianceNameField
        {
            get
            {
                return _applianceNameField;
            }
            set
            {
                _applianceNameField = value;
                RaisePropertyChanged("ApplianceNameField");
            }
        }

        private string _applianceIdField;

        public string ApplianceIdField
        {
            get
            {
                return _applianceIdField;
            }
            set
            {
                _applianceIdField = value;
                RaisePropertyChanged("ApplianceIdField");
            }
        }

        private string _testerSn;

        public string TesterSn
        {
            get
            {
                return _testerSn;
            }
            set
            {
                _testerSn = value;
                RaisePropertyChanged("TesterSn");
            }
        }

        private string _testerName;

        public string TesterName
        {
            get
            {
                return _testerName;
            }
            set
            {
                _testerName = value;
                RaisePropertyChanged("TesterName");
            }
        }

        public string TestTypeHeader
        {
            // Returns an empty header while no language is loaded instead of reading from a null
            // Lang; the other three headers follow the same rule.
            get { if (ZalraNiaSettings.Lang != null) return ZalraNiaSettings.Lang.ReadValue("TestType"); else return string.Empty; }
        }

        public string ValueHeader
        {
            get { if (ZalraNiaSettings.Lang != null) return ZalraNiaSettings.Lang.ReadValue("Value"); else return string.Empty; }
        }

        public string LimitHeader
        {
            get { if (ZalraNiaSettings.Lang != null) return ZalraNiaSettings.Lang.ReadValue("Limit"); else return string.Empty; }
        }

        public string EvaluationHeader
        {
            get { if (ZalraNiaSettings.Lang != null) return ZalraNiaSettings.Lang.ReadValue("Evaluation"); else return string.Empty; }
        }

        public ImportViewModel()
        {
            // Starts with an empty collection so the grid binds to a non-null source.
            this.TestRows = new ObservableCollection<GridRowViewModel>();
        }
    }
}
