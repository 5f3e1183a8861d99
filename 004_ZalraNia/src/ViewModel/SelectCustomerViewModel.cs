using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Lists registered customers with their database paths and lets the user select or delete one.
    /// </summary>
    public class SelectCustomerViewModel : ModalViewModel
    {
        public string CustomerPath;
        public ToolTipViewModel ToolTipViewModel { get; set; }
        private IDatabaseContext _selectedCustomerContext;
        public IDatabaseContext SelectedCustomerContext
        {
            get { return this._selectedCustomerContext; }
            set
            {
                this._selectedCustomerContext = value;
                this.RaisePropertyChanged("SelectedCustomerContext");
            }
        }

        private Dictionary<Tree, string> _customerSource;
        public ObservableCollection<Tree> CustomerList
        {
            get
            {
                // Returns a new collection on every read, so a binding only sees changes after
                // CustomerList is notified.
                return new ObservableCollection<Tree>(_customerSource.Keys.ToList());
            }

            // The value is ignored; assigning anything, e.g. null, just tells bindings to read the
            // list again.
            set
            {
                this.RaisePropertyChanged("CustomerList");
            }
        }

        /// <summary>
        /// Stores selected customers
        /// </summary>
        List<Tree> _selectedCustomers;

        /// <summary>
        /// Get set property that stores selected customers
        /// </summary>
        public List<Tree> SelectedCustomers
        {
            get { return _selectedCustomers; }
            set
            {
                _selectedCustomers = value;
                this.RaisePropertyChanged("SelectedCustomers");
            }
        }

        /// <summary>
        /// Stores single selected  customer
        /// </summary>
        Tree _selectedCustomer;

        /// <summary>
        /// Gets or sets selected customer
        /// </summary>
        public Tree SelectedCustomer
        {
            get { return this._selectedCustomer; }
            set
            {
                this._selectedCustomer = value;
                // set customer path
                if (this._selectedCustomer != null && this._customerSource.ContainsKey(_selectedCustomer))
                {
                    this.CustomerPath = this._customerSource[_selectedCustomer];
                }
                this.RaisePropertyChanged("SelectedCustomer");
            }
        }

        /// <summary>
        /// Creates new view model for customer selection
        /// </summary>
        public SelectCustomerViewModel()
        {
            // get dialog tootip 
            this.ToolTipViewModel = new ToolTipViewModel();
            // get list of all registered customers
            _selectedCustomers = new List<Tree>();
            _customerSource = new Dictionary<Tree, string>();
            // The dictionary from settings replaces the empty one made just before; with no
            // customers nothing is selected.
            _customerSource = ZalraNiaSettings.GetCustomerList();
            this.IsTestAvailable = false;
            if (_customerSource.Count > 0)
            {
                //select first customer from the list
                this.SelectedCustomer = this._customerSource.First().Key;
            }
            // preare commands for action on customer nodes
            this.PrepareActioons();
        }

        /// <summary>
        /// Gets instance of database context of given customer
        /// </summary>
        /// <param name="customer">Get database context for custoemr</param>
        /// <returns>Database Context</returns>
        public IDatabaseContext GetCustomrContext(Tree Customer)
        {
            IDatabaseContext dbContext;
            if (this._customerSource.ContainsKey(Customer))
            {
                try
                {
                    // Get database contect for selected customer
                    // db context is acquired by createing instance of databases context
                    // with customer path pointed to his database
                    dbContext = ZalraNiaContext.CreateContext(this._customerSource[Customer], false);
                }
                catch
                {
                    dbContext = null;
                }
            }
            else
            {
                return null;
            }
            return dbContext;
        }

        private void PrepareActioons()
        {
            this._onNodeDeletion = new RelayCommand<object>(x =>
            {
                Tree customerToDelete = null;
                // A Tree command parameter takes precedence; any other parameter falls back to the
                // current selection.
                if (x is Tree)
                {
                    customerToDelete = x as Tree;
                }
                else
                {
                    customerToDelete = _selectedCustomer;
                }
                if (customerToDelete != null && _customerSource.ContainsKey(customerToDelete))
                {
                    ModalViewModel modal = new ModalViewModel()
                    {
                        Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation"),
                        Message = string.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "NodeDeletion"), ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Other"), customerToDelete.Name)
                    };
                    modal.OnConfirmRequest = new RelayCommand<Object>(y =>
                    {
                        // The path is read before the entry is removed, because deletion needs it
                        // afterwards.
                        string s = _customerSource[customerToDelete];
                        _customerSource.Remove(customerToDelete);
                        IDatabaseContext c = ZalraNiaContext.CreateContext(s, false);
                        ZalraNiaSettings.DeleteCustomer(s, customerToDelete);
                        this._customerSource.Clear();
                        c.Dispose();
                        // After deletion the list is reloaded from settings and selection and
                        // context are cleared, so views must handle null selection.
                        this._customerSource = ZalraNiaSettings.GetCustomerList();
                        this.CustomerList = null;
                        this.SelectedCustomer = null;
                        this.SelectedCustomerContext = null;
                        modal.CloseModalWindow();
                        return;
                    });
                    modal.OnCancelRequest = new RelayCommand<object>(y =>
                    {
                        modal.CloseModalWindow();
                        return;
                    });
                    this.ModalPopup = modal;
                }
                return;
            });
        }

#pragma warning disable 0169
        /// <summary>
        /// stores status that selected database actually contains test records or not
        /// </summary>
        string withTests;
#pragma warning restore 0169

        /// <summary>
        /// Gets or sets value indicating whethen or not measurements will be  checked in seaching
        /// </summary>
        public string WithTests
        {
            get { return this.withTests; }
            set { this.withTests = value; }
        }

        private RelayCommand<object> _onNodeDeletion;
        public ICommand OnNodeDeletion
        {
            get { return _onNodeDeletion; }
            set
            {
                _onNodeDeletion = (RelayCommand<object>)value;
                this.RaisePropertyChanged("OnNodeDeletion");
            }
        }

        /// <summary>
        /// Stores value indicating whethen or not measurements will be count in searching
        /// </summary>
        bool includeTests;


        /// <summary>
        /// Gets or sets value indicating whethen or not measurements will be  checked in seaching
        /// </summary>
        public bool IncludeTests
        {
            get { return this.includeTests; }
            set
            {
                this.includeTests = value;
                this.RaisePropertyChanged("IncludeTests");
            }
        }

        /// <summary>
        /// Stores status information that selected customer database contains any test records
        /// </summary>
        bool isTestAvailable;

        /// <summary>
        /// Gets or sets status information that selected customer database contains any test records
        /// </summary>
        public bool IsTestAvailable
        {
            get { return this.isTestAvailable; }
            set
            {
                this.isTestAvailable = value;
                this.RaisePropertyChanged("IsTestAvailable");
            }
        }

        public override void Dispose()
        {
            for (int i = 0; i < this._customerSource.Keys.Count; ++i)
            {
                var node = this._customerSource.Keys.ElementAt(i);
            }
            base.Dispose();
        }
    }
}
