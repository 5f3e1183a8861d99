/*
 * Lists devices due for retesting within a date window across every customer database, and lets
 * the user print or export that list. Changing either date, and constructing the view model, runs
 * PrepareData. PrepareData clears SchedList and starts a background task that queries each
 * customer context and queues row additions back onto the UI dispatcher. A generation counter ties
 * each queued addition, and the final IsBusy reset, to the load that produced it, so only the
 * newest load fills the grid. The print and export commands both read whatever SchedList holds
 * when they run, using header texts read from the language settings.
 */
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.View.Reports.Schedule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SettingsProvider = ZalraNia.Model.SettingsProvider;


namespace ZalraNia.ViewModel
{
    public class ScheduleViewModel : ModalViewModel
    {
        DateTime _dateFrom;
        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set
            {
                _dateFrom = value;
                this.RaisePropertyChanged("DateFrom");
                // Every change of either date clears the grid and starts a fresh background load,
                // so two quick changes can run two loads at once, but only the latest adds rows.
                PrepareData();
            }
        }

        DateTime _dateTo;
        public DateTime DateTo
        {
            get { return _dateTo; }
            set
            {
                _dateTo = value;
                this.RaisePropertyChanged("DateTo");
                PrepareData();
            }
        }

        /// <summary>
        /// The count is computed from SchedList on every read and returned as text.
        /// </summary>
        public string ItemsCount
        {
            get
            {
                return this.SchedList.Count.ToString();
            }
        }

        ObservableCollection<SchedGridRow> _schedList;
        public ObservableCollection<SchedGridRow> SchedList
        {
            get { return _schedList; }
            set
            {
                _schedList = value;
                this.RaisePropertyChanged("SchedList");
            }
        }

        public ScheduleViewModel()
        {
            _schedList = new ObservableCollection<SchedGridRow>();
            // The fields are set directly rather than through DateFrom and DateTo, so no load
            // starts here. The default window runs from six months before today to six months
            // after, both at midnight, and the single initial load is started at the end of the
            // constructor.
            _dateFrom = DateTime.Now.Date.AddMonths(-6);
            _dateTo = DateTime.Now.Date.AddMonths(6);
            _OnExportRequest = ExportSchedule();
            _IsBusy = false;
            // Builds one ScheduleHeaderControl per printed line. The first gets the localized
            // column titles and isHeader "True", and each following one gets a schedule row's
            // values and isHeader "False", since bool.ToString yields those strings. The controls
            // become a FixedDocument that is printed only if the user confirms the dialog; a null
            // or empty list prints nothing.
            _PrintSchedCommand = new RelayCommand<object>(x =>
            {
                List<Control> collection = new List<Control>();
                if (SchedList != null && SchedList.Count > 0)
                {
                    
                    collection.Add(new ScheduleHeaderControl() { DataContext = new { HeaderCustomerId = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ImportGrid", "CustomerId"), HeaderApplianceId = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ImportGrid", "ApplianceId"), HeaderLocalization = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Localization"), HeaderlastTest = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MetersGrid", "LastTest"), HeaderEvaluation = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "Evaluation"), HeaderNextTest = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ReTestDate"), isHeader = true.ToString() } });
                    foreach(SchedGridRow row in SchedList)
                    {
                        // Missing values print as empty text. The last-test date needs both a
                        // LastTest and a date value. The evaluation needs only a LastTest and is
                        // translated by looking up its enum name in the DefaultValues section. The
                        // retest date needs a value.
                        collection.Add(new ScheduleHeaderControl() { DataContext = new { HeaderCustomerId = row.CustomerId, HeaderApplianceId = row.Device.ShortName, HeaderLocalization = row.Device.Localization, HeaderlastTest = (row.Device.LastTest != null && row.Device.LastTest.Date.HasValue) ? row.Device.LastTest.Date.Value.ToShortDateString() : "", HeaderEvaluation = (row.Device.LastTest != null) ? SettingsProvider.ZalraNiaSettings.Lang.ReadValue("DefaultValues", row.Device.LastTest.Evaluation.ToString()) : "", HeaderNextTest = (row.Device.ReTestDate != null && row.Device.ReTestDate.HasValue) ? row.Device.ReTestDate.Value.ToShortDateString() : "", isHeader = false.ToString() } });
                    }
                   
                    FixedDocument doc =PatTools.CreateDocumentFromXamlControl(collection);
                    
                    System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                    printDialog.PageRangeSelection = System.Windows.Controls.PageRangeSelection.AllPages;
                    // The dialog starts from the document's own print ticket, with all pages
                    // preselected.
                    printDialog.PrintTicket = doc.PrintTicket as System.Printing.PrintTicket;
                    var result = printDialog.ShowDialog();
                    if (result == true)
                    { 
                        printDialog.PrintDocument(doc.DocumentPaginator, "PatPlus_Sched"); 
                    }

                }
                return;
            });
            // Starts the first load for the default window; both commands already exist at this
            // point.
            this.PrepareData();
        }
        RelayCommand<object> _OnExportRequest;
        public RelayCommand<object> OnExportRequest
        {
            get { return _OnExportRequest; }
            set
            {
                if (_OnExportRequest != value)
                {
                    _OnExportRequest = value;
                    this.RaisePropertyChanged("OnExportRequest");
                }
            }
        }

        RelayCommand<object> _PrintSchedCommand;
        /// <summary>
        /// Represents print schedule command
        /// </summary>
        public RelayCommand<object> PrintSchedCommand
        {
            get { return _PrintSchedCommand; }
            set
            {
                if (_PrintSchedCommand != value)
                {
                    _PrintSchedCommand = value;
                    this.RaisePropertyChanged("PrintSchedCommand");
                }
            }
        }

        /// <summary>
        /// Counts the loads started by PrepareData. Each load remembers the number it received, and
        /// work from a load whose number no longer matches is dropped. It is read both from the
        /// background task and from dispatcher callbacks.
        /// </summary>
        volatile int _loadGeneration;

        /// <summary>
        /// Set true when a load's task starts, and set false only by the newest load when it ends,
        /// so a bound busy indicator stays on until the latest query finishes.
        /// </summary>
        bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                if (_IsBusy != value)
                {
                    _IsBusy = value;
                    this.RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// The save dialog is shown first, and the table is filled whatever the answer, but the
        /// workbook is written only when the user confirms. A null or empty list shows no dialog at
        /// all.
        /// </summary>
        RelayCommand<object> ExportSchedule()
        {
            return new RelayCommand<object>(x =>
            {
                if (SchedList != null && SchedList.Count > 0)
                {
                    var dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = "xlsx (.xlsx)|*.xlsx";
                    var result = dlg.ShowDialog();
                    DataTable tbl = new DataTable();
                    tbl.Columns.Add("No.");
                    // Column titles come from the localized properties at the end of this class,
                    // so the exported headers follow the current language.
                    tbl.Columns.Add(CustomerId);
                    tbl.Columns.Add(ApplianceId);
                    tbl.Columns.Add(AppLocalization);
                    tbl.Columns.Add(LastTestDate);
                    tbl.Columns.Add(LastTestResult);
                    tbl.Columns.Add(RetestDate);
                    // Rows are numbered from 1 in list order; for three rows the first column
                    // holds 1, 2 and 3. A device without a last test gets null in both last-test
                    // columns.
                    int idx = 1;
                    foreach (var row in SchedList)
                    {
                        tbl.Rows.Add(idx, row.CustomerId, row.Device.ShortName, row.Device.Localization, (row.Device.LastTest != null) ? (object)row.Device.LastTest.Date : null, (row.Device.LastTest != null) ? (object)row.Device.LastTest.Evaluation : null, row.Device.ReTestDate);
                        idx++;
                    }
                    if (result.HasValue && result.Value)
                    {
                        DataSet set = new DataSet();
                        set.Tables.Add(tbl);
                        var fle = ExportToExcel.CreateExcelFile.CreateExcelDocument(set, dlg.FileName);
                    }
                }
                return;
            });

        }

        private void PrepareData()
        {
            // Clearing happens on the caller's thread before the new generation is taken. Rows
            // from the previous load vanish at once, and any of its still-queued additions are
            // rejected by the generation check.
            this.SchedList.Clear();
            int generation = ++_loadGeneration;

            // Forces a full garbage collection and waits for pending finalizers before each load,
            // which blocks the calling thread for that time.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {


                // Task for preparing data to shedule grid
                Task prepareDataTask = new Task(() =>
                {
                    try
                    {
                    IsBusy = true;
                    var lockObj = new object();

                    // Each entry is one customer's database context; null entries are skipped.
                    var dbContexts = ZalraNiaSettings.GetCustomerContexts();

                    // iterate through database context of every customers databases
                    foreach (var dbContext in dbContexts)
                    {
                        // Within each context, only Device and UserDefined nodes whose ReTestDate
                        // lies inside the window, both ends inclusive, are taken, and the bounds
                        // are read from the fields at query time. With the default window, a node
                        // due three months ago is listed and one due seven months ahead is not.
                        if (dbContext != null)
                        {

                            // Get Customer Node from current database context
                            var Customer = dbContext.Customer;

                            // retrieve device and user defined nodes whose retest date is between selected dates
                            System.Collections.Generic.List<Tree> devices = dbContext.Nodes.Where(t => t.Type == TreeType.Device || t.Type == TreeType.UserDefined)
            .Where(t => t.ReTestDate <= this._dateTo)
            .Where(t => t.ReTestDate >= this._dateFrom).ToList();

                            // iterate through every device found
                            foreach (var device in devices)
                            {
                                // user defined node is added only when its template is a field set for device
                                if (device.Type == TreeType.UserDefined)
                                {
                                    lock (lockObj)
                                    {
                                        // The template id is copied to a local so the settings
                                        // query compares against a plain value. A UserDefined node
                                        // is listed only when its template exists and has type
                                        // TreeFiledSetForDevice; otherwise it is skipped without
                                        // notice.
                                        var tmp_id = device.TemplateId;
                                        var template = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == tmp_id).FirstOrDefault();
                                        if (template != null && template.Type == TemplateType.TreeFiledSetForDevice)
                                        {
                                            // Rows are added through BeginInvoke because SchedList
                                            // is bound to the view and is changed on the UI
                                            // thread. The call only queues the addition, so the
                                            // task moves on without waiting, and the generation
                                            // test runs later, when the queued action executes.
                                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                if (generation == _loadGeneration)
                                                    SchedList.Add(new SchedGridRow() { CustomerId = Customer.ShortName, Device = device });
                                            }));
                                        }
                                    }
                                }
                                else
                                {
                                    // add row to schedule grid
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // The same rule applies here: a queued row is discarded if
                                        // a newer load has started since this one began. Customer
                                        // is captured per context, so each row keeps its own
                                        // customer's short name.
                                        if (generation == _loadGeneration)
                                            SchedList.Add(new SchedGridRow() { CustomerId = Customer.ShortName, Device = device });
                                    }));
                                }
                            }
                        }
                    }


                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading the databases is logged and ends this load,
                        // but rows already queued still appear.
                        Logger.LogError(ex);
                    }
                    finally
                    {
                        // An older load that finishes late cannot hide the indicator while a newer
                        // load is still running.
                        if (generation == _loadGeneration)
                            IsBusy = false;
                    }
                });

                // Exceptions thrown inside the task are logged there; the surrounding handler only
                // covers creating and starting the task.
                prepareDataTask.Start();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #region Locaalization Text
        /// <summary>
        /// Each text below is read from the language settings on every get, with nothing cached.
        /// Several of them also serve as column titles in the Excel export.
        /// </summary>
        public string BusyContentText
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ReportGrid", "BusyIndicatorText");
            }
        }

        public string CounterText
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ReportGrid", "CounterText");
            }
        }

        public string DateFromLabel
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ReportGrid", "DateFrom");
            }
        }

        public string DateToLabel
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ReportGrid", "DateTo");
            }
        }

        public string CustomerId
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ImportGrid", "CustomerId");
            }
        }

        public string ApplianceId
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ImportGrid", "ApplianceId");
            }
        }

        public string AppLocalization
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "Localization");
            }
        }

        public string LastTestDate
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MetersGrid", "LastTest");
            }
        }

        public string LastTestResult
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Notyfications", "LastTestResult");
            }
        }

        public string RetestDate
        {
            get
            {
                return SettingsProvider.ZalraNiaSettings.Lang.ReadValue("ReTestDate");
            }
        }
        #endregion
    }



}
