/*
 * Lets the user assign imported tests to customers and devices, then writes the chosen ones into
 * each customer's database. The constructor opens one database context per customer into a
 * dictionary keyed by the customer tree and builds one TestRowViewModel per imported test; every
 * row holds that same dictionary instance. Choosing a customer per row, for all rows through the
 * picker, or by creating a new customer runs the row's SelectedCustomer setter, which picks a
 * device by barcode or falls back to the row's default device. ImportSelectedTests then saves the
 * selected rows and disposes and empties the shared dictionary, which ends the useful life of this
 * view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.Structure;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Helpers.Tools;
using ZalraNia.View;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZalraNia.Model.DatabaseEngine.TelbetorReaderParser;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Model danych wykorzystywany w oknie importu danych
    /// </summary>
    public class ImportTestsViewModel : ModalViewModel
    {
        /// <summary>
        /// The _imported data
        /// </summary>
        private Dictionary<TestInfo, List<Test>> _importedData;

        /// <summary>
        /// Last customer applied to all rows at once; rows can be changed one by one afterwards,
        /// and the picker command sets rows without touching this field, so it need not match every
        /// row.
        /// </summary>
        private Tree _appliedCustomer;

        /// <summary>
        /// One open database context per customer tree, filled in the constructor and by the
        /// create-customer command, shared by reference with every row, and disposed and cleared at
        /// the end of ImportSelectedTests or when a save fails.
        /// </summary>
        private Dictionary<Tree, IDatabaseContext> _customerSources;

        public ICommand OnCustomerSelection
        {
            get { return _onCustomerSelection; }
            // The setter expects a RelayCommand<object>; any other ICommand makes the cast throw
            // InvalidCastException.
            set { _onCustomerSelection = (RelayCommand<object>)value; RaisePropertyChanged("OnCustomerSelection"); }
        }
        private RelayCommand<object> _onCustomerSelection;

        public Tree AppliedCustomer
        {
            get
            {
                return _appliedCustomer;
            }
            set
            {
                _appliedCustomer = value;
                // Runs every row's SelectedCustomer setter, so each row picks its device again;
                // the value must be a key of _customerSources or the row's dictionary lookup
                // throws.
                foreach(TestRowViewModel row in TestRows)
                {
                    row.SelectedCustomer = _appliedCustomer;
                }
                RaisePropertyChanged("AppliedCustomer");
            }
        }


        public bool IsBankCellColumnVisible
        {
            get
            {
                // Decided by the first row alone: with no rows, or when its test has no Meter, the
                // column is hidden even if later rows carry one.
                if (!TestRows.Any())
                    return false;
                Test t = TestRows.FirstOrDefault().Test;
                if (t == null || t.Meter == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Lista wierszy typu "Badanie" w oknie importu danych 
        /// </summary>
        public List<TestRowViewModel> TestRows
        {
            get;
            set;
        }

        /// <summary>
        /// Nazwa nagłówka kolumny odpowiadającej urządzeniu
        /// </summary>
        public string DeviceHeader
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ImportTestControl", "DeviceHeader"); }
        }

        /// <summary>
        /// Nazwa nagłówka kolumny odpowiadającej klientowi
        /// </summary>
        public string CustomerHeader
        {
            get { return ZalraNiaSettings.Lang.ReadValue("ImportTestControl", "CustomerHeader"); }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ImportTestsViewModel" /> class.
        /// </summary>
        /// <param name="TestsData">The tests data.</param>
        public ImportTestsViewModel(Dictionary<TestInfo, List<Test>> TestsData)
        {
            _customerSources = new Dictionary<Tree, IDatabaseContext>();
            // A context whose Customer is null or already present makes Add throw; the error is
            // logged and that context is left out, so the import goes on with the remaining
            // customers.
            foreach (IDatabaseContext ctx in ZalraNiaSettings.GetCustomerContexts())
            {
                try
                {
                    _customerSources.Add(ctx.Customer, ctx);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }
            }
            _importedData = TestsData;
            TestRows = new List<TestRowViewModel>();
            // One row per imported test: a TestInfo key with three tests yields three rows sharing
            // its Barcode and DefaultDevice. No customer is set here, so no device lookup runs
            // until one is applied.
            foreach (TestInfo barcode in _importedData.Keys)
            {
                foreach (Test t in _importedData[barcode])
                {
                    TestRows.Add(new TestRowViewModel(_customerSources) 
                    { 
                        Test = t, 
                        AvaiableCustomers = _customerSources.Keys.ToList(), 
                        Barcode = barcode.Barcode, 
                        IsSelected = false, 
                        DefaultDevice = barcode.DefaultDevice }
                        );
                }
            }
            _onCustomerSelection = new RelayCommand<object>(x =>
            {
                SelectCustomerViewModel modal = new SelectCustomerViewModel();
                modal.Caption = "";
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    // The pick is matched against the dictionary keys by ShortName and Name, so
                    // rows receive an instance taken from _customerSources itself, which their
                    // setter then uses as an index. With no match the rows keep their current
                    // customer, and the dialog still closes.
                    Tree custTree = _customerSources.Keys.Where(c => c.ShortName == modal.SelectedCustomer.ShortName && c.Name == modal.SelectedCustomer.Name).FirstOrDefault();
                    if (custTree != null)
                    {
                        foreach (TestRowViewModel row in TestRows)
                        {
                            row.SelectedCustomer = custTree;
                        }
                    }
                    modal.CloseModalWindow();
                });
                ModalPopup = modal;
            });
            _createNewCustomer = new RelayCommand<object>(x =>
            {
                Tree custTree = new Tree()
                {
                    Type = TreeType.Customer
                };
                // The default short name is the enum name plus the current customer count, for
                // example Customer3 with three customers; it also seeds the Id value below, while
                // Name starts empty for the user to fill in.
                custTree.ShortName = TreeType.Customer.ToString() + ZalraNiaSettings.GetCurrentCustomerCount().ToString();
                custTree.Values.Add(new TreeValue() { Key = "Id", Value = custTree.ShortName, Parent = custTree });
                custTree.Values.Add(new TreeValue() { Key = "Name", Value = string.Empty, Parent = custTree });
                TreeDetailsViewModel modalContent = new TreeDetailsViewModel(custTree, null);
                modalContent.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "CreateCustomer");
                modalContent.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    // The edited Id and Name values are copied back onto ShortName and Name; if
                    // either entry is missing, the earlier value stays.
                    Tree node = modalContent.Node;
                    TreeValue tv = node.Values.Where(v => v.Key == "Id").FirstOrDefault();
                    TreeValue tvName = node.Values.Where(v => v.Key == "Name").FirstOrDefault();
                    node.ShortName = tv != null ? tv.Value : node.ShortName;
                    node.Name = tvName != null ? tvName.Value : node.Name;
                    node.Type = TreeType.Customer;
                    // SelectedTemplate must be set before confirming; when it is null, reading Id
                    // throws and no customer is created.
                    node.TemplateId = modalContent.SelectedTemplate.Id;
                    // The new context is added to the shared dictionary, so every row can index
                    // it; a Customer equal to an existing key makes Add throw.
                    IDatabaseContext ctx = ZalraNiaSettings.CreateCustomer(node, true);
                    _customerSources.Add(ctx.Customer, ctx);
                    // Each row gets a fresh copy of the customer list and is switched to the new
                    // customer, which also runs its device lookup again.
                    foreach (TestRowViewModel row in TestRows)
                    {
                        row.AvaiableCustomers = _customerSources.Keys.ToList();
                        row.SelectedCustomer = ctx.Customer;
                    }
                    modalContent.CloseModalWindow();
                });
                modalContent.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modalContent.CloseModalWindow();
                });
                ModalPopup = modalContent;
            });
        }

        private RelayCommand<object> _createNewCustomer;
        /// <summary>
        /// Gets or sets a field which contains a sequence of commands which call the creation of a new customer.
        /// </summary>
        public ICommand CreateNewCustomer
        {
            get
            {
                return _createNewCustomer;
            }
            set
            {
                _createNewCustomer = (RelayCommand<object>)value;
                RaisePropertyChanged("CreateNewCustomer");
            }
        }

        /// <summary>
        /// Działanie przycisku nakazujące zaimportowanie wybranych elementów wyświetlonych w tabeli
        /// </summary>
        public void ImportSelectedTests()
        {
            // Fallback meter for tests that arrive without one: the first settings meter named
            // PAT805 or PAT806. It is null if neither exists, and such tests are then saved
            // without a meter.
            Model.Structure.Settings.Meter m = ZalraNia.Model.SettingsProvider.ZalraNiaSettings.SettingsContext.Meters.Where(x => x.Name == "PAT805" || x.Name == "PAT806").FirstOrDefault();
            foreach (TestRowViewModel testRow in TestRows)
            {
                // Rows that are unselected or lack a customer or device are skipped and left
                // untouched.
                if (testRow.IsSelected && testRow.SelectedCustomer != null && testRow.SelectedDevice != null)
                {
                    // The row's customer must still be a key here; otherwise the indexer throws
                    // KeyNotFoundException.
                    IDatabaseContext ctx = _customerSources[testRow.SelectedCustomer];
                    if (ctx is ZalraNiaContext)
                    {
                        try
                        {
                            ZalraNiaContext spctx = ctx as ZalraNiaContext;
                            // Turns off Entity Framework's automatic change scanning for this
                            // context; the Add calls below still register the new entities.
                            spctx.Configuration.AutoDetectChangesEnabled = false;
                            long deviceId = testRow.SelectedDevice.Id;
                            // The device is looked up by Id among the stored trees; when none has
                            // that Id, the else branch saves the row's DefaultDevice under the
                            // customer instead.
                            Tree dev = spctx.Trees.Where(d => d.Id == deviceId).FirstOrDefault();
                            if (dev != null)
                            {
                                if (testRow.Test.Meter == null && m != null)
                                {
                                    testRow.Test.Meter = m;
                                    testRow.Test.MeterId = m.Id;
                                }
                                // A test counts as a duplicate when the device already has one
                                // with the same Date; it is then not added and no save runs in
                                // this branch.
                                if (dev.Tests.Where(t => t.Date == testRow.Test.Date).Count() == 0)
                                {
                                    testRow.Test.Parent = dev;
                                    dev.Tests.Add(testRow.Test);
                                    // Add returns the tracked entity, which replaces the row's
                                    // Test.
                                    testRow.Test = spctx.Tests.Add(testRow.Test);
                                    ctx.ApplyChanges();
                                }
                            }
                            else
                            {
                                dev = testRow.DefaultDevice;
                                dev.Parent = ctx.Customer;
                                ctx.Customer.Childs.Add(dev);
                                // The default device is saved first; the test is then attached to
                                // the saved device and saved in a second call.
                                dev = spctx.Trees.Add(dev);
                                ctx.ApplyChanges();
                                Test t = testRow.Test;
                                t.Parent = dev;
                                dev.Tests.Add(t);
                                t = spctx.Tests.Add(t);
                                ctx.ApplyChanges();
                            }
                        }
                        catch (Exception ex)
                        {
                            // On failure every context is disposed, the dictionary is emptied and
                            // the exception is rethrown, so later rows are not processed.
                            Logger.LogError(ex);
                            // The predicate returns false for every entry, so FirstOrDefault walks
                            // the whole dictionary and disposes each context; the returned default
                            // is ignored.
                            _customerSources.FirstOrDefault(x => { x.Value.Dispose(); return false; });
                            _customerSources.Clear();
                            throw;
                        }
                    }
                    // Runs for every processed row, including sources that are not a
                    // ZalraNiaContext and rows skipped as duplicates.
                    ctx.ApplyChanges();
                }
            }
            // After the loop all contexts are disposed and the shared dictionary is emptied;
            // because rows hold the same instance, selecting a customer on a row afterwards finds
            // no key.
            _customerSources.FirstOrDefault(x => { x.Value.Dispose(); return false; });
            _customerSources.Clear();
            // Forces a full collection and waits until pending finalizers have run before the
            // method returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Model danych wykorzystywany do wyświetlania pojedynczego elementu typu "Badanie"
        /// </summary>
        public class TestRowViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// The same dictionary instance as the owner's _customerSources, not a copy, so
            /// customers added there, or a later Clear, show up here.
            /// </summary>
            private Dictionary<Tree, IDatabaseContext> CustomerSources;

            private bool _isSelected;


            private Tree _selectedCustomer;


            private Tree _selectedDevice;

            /// <summary>
            /// Lista wszystkich klientów dostępnych przy wyświetlaniu
            /// </summary>
            private List<Tree> _avaiableCustomers;

            /// <summary>
            /// Lista wszystkich urządzeń dostępnych klienta wybranego przy wyświetlaniu
            /// </summary>
            private ObservableCollection<Tree> _avaiableDevices;

            /// <summary>
            /// Device built from the import data. It is used when the chosen customer has no device
            /// whose ShortName equals Barcode, and it is attached to that customer's Childs in
            /// memory only.
            /// </summary>
            public Tree DefaultDevice { get; set; }

            public TestRowViewModel(Dictionary<Tree, IDatabaseContext> Sources)
            {
                CustomerSources = Sources;
                _avaiableDevices = new ObservableCollection<Tree>();
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void RaisePropertyChanged(string propertyName)
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }

            protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
            {
                // The handler is copied to a local first, so a subscriber removed between the null
                // check and the call cannot cause a null invocation.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, args);
                }
            }


            public bool IsSelected
            {
                get
                {
                    return _isSelected;
                }
                set
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }

            /// <summary>
            /// Informacja o badaniu do zaimportowania
            /// </summary>
            public Test Test
            {
                get;
                set;
            }

            public Tree SelectedCustomer
            {
                get
                {
                    return _selectedCustomer;
                }
                set
                {
                    _selectedCustomer = value;
                    // Picks the first Device or UserDefined node whose ShortName equals Barcode,
                    // so Barcode must be set before a customer is chosen. For example, Barcode
                    // "A1" with a stored device "A1" selects that device and leaves DefaultDevice
                    // unused. A customer that isn't a key throws KeyNotFoundException, and null
                    // throws ArgumentNullException.
                    SelectedDevice = CustomerSources[_selectedCustomer].Nodes.Where(d => (d.Type == TreeType.Device || d.Type == TreeType.UserDefined) && d.ShortName == Barcode).FirstOrDefault();
                    ObservableCollection<Tree> avaiableDevices = new ObservableCollection<Tree>(CustomerSources[_selectedCustomer].Devices);
                    if (SelectedDevice == null)
                    {
                        // This checks the freshly built list, which also receives the new entry.
                        if (!avaiableDevices.Contains(DefaultDevice))
                        {
                            avaiableDevices.Add(DefaultDevice);
                            // DefaultDevice is re-parented to this customer and added to its
                            // Childs; it is not removed from a customer chosen earlier.
                            DefaultDevice.Parent = CustomerSources[_selectedCustomer].Customer;
                            CustomerSources[_selectedCustomer].Customer.Childs.Add(DefaultDevice);
                            SelectedDevice = DefaultDevice;
                        }
                        else
                        {
                            SelectedDevice = DefaultDevice;
                        }
                    }
                    // Assigned after SelectedDevice is set, so the list the view receives already
                    // holds the default device when it was added.
                    AvaiableDevices = avaiableDevices;
                    RaisePropertyChanged("SelectedCustomer");
                }
            }

            public Tree SelectedDevice
            {
                get
                {
                    return _selectedDevice;
                }
                set
                {
                    _selectedDevice = value;
                    RaisePropertyChanged("SelectedDevice");
                }
            }

            public List<Tree> AvaiableCustomers
            {
                get
                {
                    return _avaiableCustomers;
                }
                set
                {
                    _avaiableCustomers = value;
                    RaisePropertyChanged("AvaiableCustomers");
                }
            }

            public ObservableCollection<Tree> AvaiableDevices
            {
                get
                {
                    return _avaiableDevices;
                }
                set
                {
                    // The incoming list is copied and sorted by ShortName; null is kept as it is.
                    if (value != null)
                    {
                        _avaiableDevices = new ObservableCollection<Tree>(value.OrderBy(x => x.ShortName));
                    }
                    else
                    {
                        _avaiableDevices = value;
                    }
                    RaisePropertyChanged("AvaiableDevices");
                }
            }



            private string _barcode;


            public string Barcode
            {
                get
                {
                    return _barcode;
                }
                set
                {
                    // No change notification is raised, so a view bound to Barcode doesn't refresh
                    // when it changes.
                    _barcode = value;
                }
            }
        }
    }
}
