/*
 * Holds the options of a search dialog and the results of a search. SearchDialogViewModel stores
 * flags and dates for the view, with two couplings: switching IncludeDate shows or hides the date
 * picker and resets DateFrom, and IncludePreviousDate and IncludeNextDate are kept opposite each
 * other. SearchResultViewModel keeps the found nodes grouped by the database context they came
 * from. Its commands raise an event to open a node's details together with its context, raise an
 * event to return to the previous content, and export all found nodes to an XLS file.
 */
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.DatabaseEngine.Export;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace ZalraNia.ViewModel
{
    public class SearchDialogViewModel : ModalViewModel
    {
        string _searchPhrase;
        public string SearchPhrase
        {
            get { return _searchPhrase; }
            set { _searchPhrase = value; this.RaisePropertyChanged("SearchPhrase"); }
        }

        bool _searchInAllCustomers;
        public bool SearchInAllCustomers
        {
            get { return _searchInAllCustomers; }
            set { _searchInAllCustomers = value; this.RaisePropertyChanged("SearchInAllCustomers"); }
        }

        DateTime _dateFrom;
        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set { _dateFrom = value; this.RaisePropertyChanged("DateFrom"); }
        }

        DateTime _dateTo;
        public DateTime DateTo
        {
            get { return _dateTo; }
            set { _dateTo = value; this.RaisePropertyChanged("DateTo"); }
        }

        bool _includeId;
        public bool IncludeId
        {
            get { return _includeId; }
            set { _includeId = value; this.RaisePropertyChanged("IncludeId"); }
        }

        bool _includeName;
        public bool IncludeName
        {
            get { return _includeName; }
            set { _includeName = value; this.RaisePropertyChanged("IncludeName"); }
        }

        bool _includeAddDate;
        public bool IncludeAddDate
        {
            get { return _includeAddDate; }
            set { _includeAddDate = value; this.RaisePropertyChanged("IncludeAddDate"); }
        }

        bool _includeRestValues;
        public bool IncludeRestValues
        {
            get { return _includeRestValues; }
            set { _includeRestValues = value; this.RaisePropertyChanged("IncludeRestValues"); }
        }

        bool _includeTestDate;
        public bool IncludeTestDate
        {
            get { return _includeTestDate; }
            set { _includeTestDate = value; this.RaisePropertyChanged("IncludeTestDate"); }
        }

        bool _includeDate;
        public bool IncludeDate
        {
            get { return _includeDate; }
            set
            {
                _includeDate = value;
                this.RaisePropertyChanged("IncludeDate");
                VisibilityOfDatePicker(value);
            }
        }

        bool _visibilityDate;
        public bool VisibilityDate
        {
            get { return _visibilityDate; }
            set { _visibilityDate = value; this.RaisePropertyChanged("VisibilityDate"); }
        }
        /// <summary>
        /// When the picker appears, DateFrom goes back to six months before today; when it
        /// disappears, DateFrom becomes DateTime.MinValue. Both go through the DateFrom setter, so
        /// the view is notified before the visibility flag changes.
        /// </summary>
        private void VisibilityOfDatePicker(bool visible)
        {
            // set predefined date from value depending on date picker visibility
            if (visible)
            {
                DateFrom = DateTime.Now.Date.AddMonths(-6);
            }
            else
            {
                DateFrom = DateTime.MinValue;
            }
            this.VisibilityDate = visible;
        }

        bool _IncludePreviousDate;
        public bool IncludePreviousDate
        {
            get { return _IncludePreviousDate; }
            set
            {
                _IncludePreviousDate = value;
                // The two flags stay opposite: setting either one writes the other as its negation
                // and raises change notifications for both.
                _IncludeNextDate = !_IncludePreviousDate;
                this.RaisePropertyChanged("IncludePreviousDate");
                this.RaisePropertyChanged("IncludeNextDate");
            }
        }

        bool _IncludeNextDate;
        public bool IncludeNextDate
        {
            get { return _IncludeNextDate; }
            set
            {
                _IncludeNextDate = value;
                _IncludePreviousDate = !IncludeNextDate;
                this.RaisePropertyChanged("IncludeNextDate");
                this.RaisePropertyChanged("IncludePreviousDate");
            }
        }

        /// <summary>
        /// Defaults are written to fields, so no setter side effects run. The date picker starts
        /// hidden with IncludeDate false, yet DateFrom already holds six months before today and
        /// DateTo holds today. IncludePreviousDate starts true and IncludeNextDate false.
        /// </summary>
        public SearchDialogViewModel()
        {
            // set up default values of these controls
            this._includeId = true;
            this._includeName = true;
            this._includeRestValues = false;
            this._includeTestDate = true;
            this._includeAddDate = false;
            this._dateFrom = DateTime.Now.Date.AddMonths(-6);
            this._dateTo = DateTime.Now.Date;
            this._searchInAllCustomers = false;
            this._visibilityDate = false;
            this._IncludePreviousDate = true;
            this._IncludeNextDate = !this._IncludePreviousDate;
            this._includeDate = false;
        }
    }

    /// <summary>
    /// Results are stored as pairs of a database context and the nodes found in it, so a selected
    /// node can be traced back to the database it belongs to.
    /// </summary>
    public class SearchResultViewModel : ObservableObject
    {
        RelayCommand<object> _requestPreviousContent;

        RelayCommand<object> _showNodeDetails;

        public SearchResultViewModel()
        {
            this.Contexts = new ObservableCollection<KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>>();
            _showNodeDetails = new RelayCommand<object>(x =>
            {

                if (OnNodeSelectionChanged != null)
                {
                    // Retrive database context using Node
                    if (SelectedNode != null)
                    {
                        // The owning context is the first pair whose context's Nodes contains the
                        // selected node. If none does, or there is no selection or no subscriber,
                        // nothing is raised.
                        var ctx = this.Contexts.Where(cc => cc.Key.Nodes.Contains(SelectedNode)).Select(cc => cc.Key).FirstOrDefault();
                        // Checkig database contexts has nodes of curent node
                        if (ctx != null)
                        {
                            OnNodeSelectionChanged(ctx, new TreeEventHandler() { Node = SelectedNode });
                        }
                    }
                }

                return;
            });
            this._requestPreviousContent = new RelayCommand<object>
                (x =>
                {
                    if (this.OnPreviousContentRequest != null)
                    {
                        // The sender is this result view model and the arguments are empty;
                        // without a subscriber the command does nothing.
                        this.OnPreviousContentRequest(this, EventArgs.Empty);
                    }
                }
                );
            this._onExportSearchResult = new RelayCommand<object>(x =>
            {
               
                // The save dialog opens before anything else. The flat item list is then rebuilt
                // from every context's nodes in Contexts order even if the user cancels, and only
                // a confirmed dialog writes the file.
                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "XLS (.xls)|*.xls";
                var resultDlg = dlg.ShowDialog();
                try
                {
                    // The list is replaced through the field, so no change notification for Items
                    // is raised here.
                    this._items = new List<Tree>();
                    foreach (var ctx in this.Contexts)
                    {
                        this._items.AddRange(ctx.Value);
                    }
                    if (resultDlg == true)
                    {
                        ExcellExporter exporter = new ExcellExporter();
                        exporter.ExportToExcell(this._items, dlg.FileName);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while collecting or writing are logged, and the command returns
                    // normally.
                    Logger.LogError(ex);
                }

                return;
            });


        }

        public event EventHandler<TreeEventHandler> OnNodeSelectionChanged;

        public event EventHandler OnPreviousContentRequest;

        public RelayCommand<Object> RequestPreviousContent
        {
            get { return this._requestPreviousContent; }
            set { this._requestPreviousContent = value; }
        }

        /// <summary>
        /// The setter accepts only a RelayCommand&lt;object&gt;; any other ICommand fails the cast
        /// with an InvalidCastException.
        /// </summary>
        public ICommand OnShowNodeDetails
        {
            get { return _showNodeDetails; }
            set { _showNodeDetails = (RelayCommand<object>)value; }
        }

        ObservableCollection<KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>> _Contexts;
        public ObservableCollection<KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>> Contexts
        {
            get { return _Contexts; }
            set
            {
                // A notification is sent only when a different collection instance is assigned;
                // additions or removals inside the current collection are not reported through
                // this property.
                if (this._Contexts != value)
                {
                    this._Contexts = value;
                    this.RaisePropertyChanged("Contexts");
                }
            }
        }

        Tree _selectedNode;
        public Tree SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                _selectedNode = value;
                this.RaisePropertyChanged("SelectedNode");
            }
        }

        List<Tree> _items;
        public List<Tree> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                this.RaisePropertyChanged("Items");
            }
        }

        RelayCommand<object> _onExportSearchResult;

        public ICommand OnExportSearchResult
        {
            get { return _onExportSearchResult; }
            set
            {
                _onExportSearchResult = (RelayCommand<object>)value;
                this.RaisePropertyChanged("OnExportSearchResult");
            }
        }



    }
}
