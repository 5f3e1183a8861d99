/*
 * Sets up and runs the application's main window. Construction stops when another process with the
 * same name is already running; otherwise it builds the view model, applies registration data to
 * the title and instance type, loads the help viewer and hooks the drag, tree-expand, load and
 * popup-placement handlers. Downloading opens a Windows Forms meter-reader dialog modally over
 * this window and receives its file list through the RetrivedFiles field when that dialog closes.
 * On a background task it imports those files as customer files, or as test files when no
 * customers result. Progress and choices are shown by assigning the view model's BusyWindowContent
 * and MainModalDialog. Sending converts the chosen customers into client database files and passes
 * them to a sender dialog.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.Structure;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using ZalraNia.Model.DatabaseEngine.TelbetorReaderParser;
using SettingsProvider = ZalraNia.Model.SettingsProvider;

namespace ZalraNia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : View.Controls.MyWindow
    {
        /// <summary>
        /// Holds a separate busy window. Model_RequestCloseBusyContent creates and shows it, and
        /// Model_RequestShowBusyContent closes it and sets the field back to null.
        /// </summary>
        private View.BusyWindow _busyWindow;

        /// <summary>
        /// Also becomes the DataContext. It stays null when the duplicate-instance branch runs, or
        /// when construction throws before it is assigned.
        /// </summary>
        public ViewModel.MainWindowViewModel Model { get; set; }

        #region constructors
        /// <summary>
        /// The whole body is wrapped in one try, so any failure is logged rather than thrown. The
        /// window can then exist without InitializeComponent having run.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Runs before the duplicate check, so even a window that closes straight away has
                // been passed to App.
                App.SetMainWindow(this);
                System.Threading.Thread.Sleep(1000);
                // The count includes this process. Two running copies give a Length of 2 and take
                // the error branch, while a single copy gives 1 and continues.
                if (System.Diagnostics.Process.GetProcessesByName("ZalraNia").Length > 1)
                {
                    // DefaultDesktopOnly places the box on the default desktop. Because the box
                    // has only an OK button, the window closes once the user acknowledges it.
                    if (MessageBox.Show("ZalraNia is already opened.", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk, MessageBoxResult.None, MessageBoxOptions.DefaultDesktopOnly) ==
                        MessageBoxResult.OK)
                    {
                        // Forces a full collection and waits for pending finalizers before the
                        // window closes.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        // Close is called from inside the constructor, before InitializeComponent
                        // and with Model still null.
                        this.Close();
                    }
                }
                else
                {
                    //Initialise ViewModel
                    this.Model = new ViewModel.MainWindowViewModel();
                    // The DataContext is assigned before InitializeComponent, so bindings declared
                    // in XAML find the view model while their elements are being created.
                    this.DataContext = Model;
                    //Start WPF
                    InitializeComponent();
                    //Initialise registration
                    Registration.Initialise(524288, false,
                        !string.IsNullOrEmpty(Properties.Settings.Default.Lang) ? Properties.Settings.Default.Lang.Substring(Properties.Settings.Default.Lang.Length - 2, 2) : "EN");
                    //Set Window Title
                    this.Title = Registration.CheckRegisterData("%1% v%2%, %3%", true);
                    // Must follow Registration.Initialise, because it reads Registration.UserName
                    // to choose the instance type.
                    SetSoftwareInstanceType();
                    this.MouseMove += new MouseEventHandler(MainWindow_MouseMove);
                    //Load help file
                    try { this.HelpViewer.Navigate("file:///" + Properties.Settings.Default.Lang + "\\help.xps"); }
                    catch (Exception e) { Logger.LogInfo("Unable to load help file"); Logger.LogError(e); }
                    // Called after registration has been initialised and the title set, so the
                    // About data reflects the current registration.
                    this.Model.RefreshAboutViewModel();

                    // The view model raises this event to ask the view for a tree layout pass; see
                    // Model_RequestTreeExpand.
                    this.Model.RequestTreeExpand += new EventHandler(Model_RequestTreeExpand);
                    // The login check is deferred until the window has loaded, not run inside the
                    // constructor.
                    this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
                    // WPF calls this callback only while the popup's Placement is Custom.
                    this.NotyficationPopup.CustomPopupPlacementCallback = GetPopupPlacement;
                }
            }
            catch (Exception er) { Logger.LogInfo("Could not create MainWindow!"); Logger.LogError(er); }
        }

        /// <summary>
        /// Both words must appear in the registered user name, in any case and any order, to select
        /// BRIDAVIKService; otherwise the type is Unknown.
        /// </summary>
        private static void SetSoftwareInstanceType()
        {
            // Both checks use a lower-cased copy. For example, "BRIDAVIK Service" becomes
            // "bridavik service", which contains both words and selects BRIDAVIKService.
            if (Registration.UserName.ToLower().Contains("bridavik") && Registration.UserName.ToLower().Contains("service"))
            {
                ZalraNia.App.SetInstanceType(App.SoftwareInstance.BRIDAVIKService);
            }
            else ZalraNia.App.SetInstanceType(App.SoftwareInstance.Unknown);
        }

        /// <summary>
        /// Ignores the target size and the offset. The point is the work area's bottom-right corner
        /// minus the popup's size. For a work area ending at (1920, 1040) and a 300×100 popup, it
        /// returns (1620, 940).
        /// </summary>
        private static CustomPopupPlacement[] GetPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            try
            {
                Point bPoint = SystemParameters.WorkArea.BottomRight;
                bPoint.Y = bPoint.Y - popupSize.Height;
                bPoint.X = SystemParameters.WorkArea.Right - popupSize.Width;
                return new CustomPopupPlacement[] { new CustomPopupPlacement(bPoint, PopupPrimaryAxis.Horizontal) };
            }
            catch (Exception er) { Logger.LogInfo("Could not proceed with PopupPlacement!"); Logger.LogError(er); }
            // Fallback used when the calculation throws, so WPF still receives one placement, at
            // (0, 0).
            return new CustomPopupPlacement[] { new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Horizontal) };
        }

        /// <summary>
        /// Builds and shows a non-modal busy window, whatever the handler's name suggests. The work
        /// is queued with BeginInvoke, so the event can be raised from any thread while the window
        /// itself is created on this window's dispatcher.
        /// </summary>
        private void Model_RequestCloseBusyContent(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                                                       {
                                                           ViewModel.BusyContentViewModel model =
                                                               new ViewModel.BusyContentViewModel()
                                                                   {
                                                                       Caption =
                                                                           ZalraNia.Model.SettingsProvider.ZalraNiaSettings.
                                                                           Lang.ReadValue("Dialogs", "PleaseWait"),
                                                                       Message =
                                                                           ZalraNia.Model.SettingsProvider.ZalraNiaSettings.
                                                                           Lang.ReadValue("Dialogs",
                                                                                          "ParsingMeasurments")
                                                                   };
                                                           // The new window replaces whatever _busyWindow held
                                                           // before. The Show handler later closes it through
                                                           // this field.
                                                           this._busyWindow = new View.BusyWindow();
                                                           this._busyWindow.Owner = this;
                                                           this._busyWindow.DataContext = model;
                                                           this._busyWindow.WindowStyle = WindowStyle.None;
                                                           // Takes the main window's current width. Left is
                                                           // then set so that its right edge meets the work
                                                           // area's right edge.
                                                           this._busyWindow.Width = this.ActualWidth;
                                                           model.OnCancelRequest =
                                                               new ViewModel.RelayCommand<object>(
                                                                   (x) => { _busyWindow.Close(); });
                                                           Rect rect = SystemParameters.WorkArea;
                                                           // Confirm and cancel share one command object, so
                                                           // either button only closes the busy window.
                                                           model.OnConfirmRequest = model.OnCancelRequest;
                                                           this._busyWindow.WindowStartupLocation =
                                                               WindowStartupLocation.Manual;
                                                           // Example: with a work-area right edge of 1920 and
                                                           // an ActualWidth of 1200, Left becomes 720.
                                                           this._busyWindow.Left = rect.Right - this.ActualWidth;
                                                           this._busyWindow.ShowInTaskbar = false;
                                                           // Positioned so its bottom edge sits on the bottom
                                                           // of the work area, using the busy window's own
                                                           // Height.
                                                           this._busyWindow.Top = rect.Bottom - _busyWindow.Height;

                                                           this._busyWindow.Show();

                                                       }), null);
        }

        /// <summary>
        /// Closes and discards the busy window when one exists. The null check runs now, but the
        /// close runs later on the dispatcher.
        /// </summary>
        private void Model_RequestShowBusyContent(object sender, EventArgs e)
        {
            if (_busyWindow != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                                                           {
                                                               this._busyWindow.Close();
                                                               this._busyWindow = null;
                                                           }), null);
            }
        }

        /// <summary>
        /// Only a Tree sender triggers a synchronous layout pass of MainTree. Requests from any
        /// other sender are ignored.
        /// </summary>
        private void Model_RequestTreeExpand(object sender, EventArgs e)
        {
            if (sender != null && sender is Tree)
            {
                this.MainTree.UpdateLayout();
            }
        }

        /// <summary>
        /// Walks generated containers depth-first and compares each one's Tree data by ShortName.
        /// The result is true only when Root itself matches. Children's results are not used, so a
        /// match found below Root still returns false. Every visited child container, and Root
        /// itself, ends up expanded whether or not it matched.
        /// </summary>
        private bool ExpandTillNode(Tree Node, TreeViewItem Root)
        {
            bool result = false;
            try
            {

                // A null Root returns false. Null roots happen when ContainerFromItem has no
                // generated container for an item, for example under a collapsed or virtualized
                // branch.
                if (Root != null)
                {



                    // On a match, the node is expanded and selected and the search stops without
                    // visiting its children.
                    if (Root.DataContext is Tree && (Root.DataContext as Tree).ShortName == Node.ShortName)
                    {
                        Root.IsExpanded = true;
                        Root.IsSelected = true;
                        result = true;
                        return result;

                    }
                    else if (Root != null)
                    {

                        foreach (var child in Root.Items)
                        {
                            // ContainerFromItem returns null for items whose containers do not
                            // exist yet. The recursive call then returns at once and the expand
                            // below is skipped.
                            TreeViewItem subitem = (TreeViewItem)Root.ItemContainerGenerator.ContainerFromItem(child);

                            ExpandTillNode(Node, subitem);
                            if (subitem != null)
                                subitem.IsExpanded = true;

                        }



                    }
                    if (Root != null)
                        Root.IsExpanded = true;
                }
            }
            catch (Exception e) { Logger.LogError(e); }
            return result;
        }

        /// <summary>
        /// Runs once the window has loaded. The view model decides what the login check does.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Model.CheckForLogin();
        }
        #endregion

        /// <summary>
        /// DragMove throws unless the left button is down, so it is called only with the left
        /// button pressed. Maximized or minimized windows are never dragged.
        /// </summary>
        private void MainWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Normal && e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// After the registration form call returns, the title and About data are re-read from
        /// Registration, so changed registration details appear immediately.
        /// </summary>
        private void OnRequestRegistrationForm(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Fluent.BackstageTabItem)
            {
                ((Fluent.BackstageTabItem)sender).IsSelected = true;
            }
            Registration.ShowRegistrationForm();
            this.Title = Registration.CheckRegisterData("%1% v%2%, %3%", true);
            Model.RefreshAboutViewModel();
        }

        /// <summary>
        /// Creates a fresh manager on each call with the SparkleOrange palette. Its button and date
        /// strings are read from the "Ribbon" language section. Both the reader and sender dialogs
        /// receive one.
        /// </summary>
        private ComponentFactory.Krypton.Toolkit.KryptonManager PrepareKryptonManager()
        {
            return new ComponentFactory.Krypton.Toolkit.KryptonManager()
            {
                GlobalPaletteMode = ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleOrange,
                GlobalStrings =
                    {
                        Abort =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon", "Abort"),
                        OK = ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon", "OK"),
                        Cancel =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon",
                                                                                       "Cancel"),
                        Retry =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon", "Retry"),
                        Yes =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon", "Yes"),
                        No = ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon", "No"),
                        Today =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Ribbon", "Today")
                    },
            };
        }

        private void OnDownloadDataClick(object sender, RoutedEventArgs e)
        {
            // Defaults to an empty list and is replaced by the retrieved list once the dialog
            // returns.
            List<string> filesToDel = new List<string>();
            try
            {
                List<string> result = null;
                // Cleared first, because only readerWindow_FormClosing sets it. A list from an
                // earlier download would otherwise be imported again.
                RetrivedFiles = null;
                // Created now but shown only after the reader dialog closes, when it is assigned
                // to Model.BusyWindowContent.
                ViewModel.BusyContentViewModel busyContent = new ViewModel.BusyContentViewModel()
                {
                    Caption =
                        ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                                   "PleaseWait"),
                    Message = ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs", "Fetching")
                };
                // Automatic detection, limited to the TelbetorPAT group and the models listed
                // below.
                Reader5.ReaderSettings readerSettings = new Reader5.ReaderSettings();
                // Automatic detection is restricted to the TelbetorPAT group and the seven models
                // added below.
                readerSettings.SearchType = Reader5.ReaderSettings.DetectionType.Automatic;
                readerSettings.SearchGroup = new List<Reader5.ReaderSettings.MeterGroup>();
                readerSettings.SearchGroup.Add(Reader5.ReaderSettings.MeterGroup.TelbetorPAT);
                readerSettings.SearchList = new List<Reader5.ReaderSettings.MeterModel>();
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT500);
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT500AUT);
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT500RS);
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT500RSAUT);
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT1000BT);
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT1000BTAUT);
                readerSettings.SearchList.Add(Reader5.ReaderSettings.MeterModel.PAT3000A);
                readerSettings.DefaultOutputDirectory =
                    ZalraNia.Model.SettingsProvider.ZalraNiaSettings.GetDefaultMeterOutputDirectory();
                // Uses the last two characters of the Lang setting, or "EN" when it is empty. For
                // example, "en-GB" gives "GB".
                string lang = !string.IsNullOrEmpty(Properties.Settings.Default.Lang)
                                    ? Properties.Settings.Default.Lang.Substring(
                                        Properties.Settings.Default.Lang.Length -
                                        2, 2)
                                    : "EN";
                // The reader is handed the Krypton manager, the language code, GetPatPin as its
                // PIN-reading callback and the detection settings. SetPatPin is attached on the
                // next line.
                Reader5.OdczytZMiernika.frmReadFromMeter readerWindow =
                    new Reader5.OdczytZMiernika.frmReadFromMeter(PrepareKryptonManager(), lang,
                                                                 new Reader5.ReaderForm.CallbackDelegate(
                                                                     SettingsProvider.
                                                                         ZalraNiaSettings.GetPatPin),
                                                                 null, readerSettings);
                readerWindow.SetPinDelegate = SettingsProvider.ZalraNiaSettings.SetPatPin;
                readerWindow.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                // The WPF window's HWND is wrapped in a NativeWindow so the Windows Forms dialog
                // can take this window as its owner.
                System.Windows.Interop.WindowInteropHelper helper =
                    new System.Windows.Interop.WindowInteropHelper(this);
                System.Windows.Forms.NativeWindow win = new System.Windows.Forms.NativeWindow();
                win.AssignHandle(helper.Handle);
                // This window is disabled while the dialog is open. ShowDialog blocks until it
                // closes, and by then FormClosing has stored RetrivedFiles.
                this.IsEnabled = false;
                readerWindow.FormClosing += new System.Windows.Forms.FormClosingEventHandler(readerWindow_FormClosing);
                readerWindow.ShowDialog(win);
                this.IsEnabled = true;
                // The busy content is shown only now, and its message is switched to customer
                // parsing.
                Model.BusyWindowContent = busyContent;
                busyContent.Message =
                    ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                               "ParsingCustomer");
                result = RetrivedFiles;
                filesToDel = result;
                // A null or empty list skips importing and just closes the busy content.
                if (result != null && result.Count() > 0)
                {
                    List<IDatabaseContext> importedList = new List<IDatabaseContext>();
                    // importedList is captured by the lambda and replaced inside the task, then
                    // read in the continuation. If ImportClientFile throws or returns null or an
                    // empty list, the continuation takes the test-import branch. For example, a
                    // faulted task leaves the empty list from the line above, so Count is 0.
                    Task.Factory.StartNew(() => importedList =
                        SettingsProvider.ZalraNiaSettings.ImportClientFile(result.ToList())).ContinueWith(
                            (x) =>
                                {
                                  try
                                  {
                                    // A faulted import is logged here, and processing still
                                    // continues.
                                    if (x.Exception != null) Logger.LogError(x.Exception);
                                    if (importedList != null && importedList.Count > 0)
                                    {
                                        // One or more customers were imported, so the user is
                                        // asked to choose one to open.
                                        ViewModel.SelectCustomerViewModel modal =
                                            new ViewModel.SelectCustomerViewModel();
                                        modal.Caption = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                                                   "ImportedCustomers");
                                        modal.OnConfirmRequest = new ViewModel.RelayCommand<object>((y) =>
                                            {

                                                // Confirming with nothing selected does nothing and
                                                // leaves the dialog open.
                                                if (modal.SelectedCustomer != null)
                                                {
                                                    ZalraNia.Model.DatabaseEngine.ZalraNiaContext context =
                                                        ZalraNia.Model.DatabaseEngine.ZalraNiaContext.CreateContext(
                                                            modal.CustomerPath, false);
                                                    // When CreateContext returns null, the current
                                                    // customer context stays as it was. The dialog still
                                                    // closes.
                                                    if (context != null)
                                                    {

                                                        this.Model.ChangeCustomerContext(context);

                                                    }

                                                    modal.CloseModalWindow();


                                                }
                                            });

                                        // The busy content is closed and the customer chooser
                                        // becomes the main modal dialog.
                                        busyContent.CloseModalWindow();
                                        this.Model.BusyWindowContent = null;
                                        this.Model.MainModalDialog = modal;
                                    }
                                    else
                                    {
                                        // No customers came from the files, so the same files are
                                        // parsed as tests for the current user.
                                        busyContent.Message =
                                    ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                                               "ParsingTests");

                                        Dictionary<TestInfo, List<ZalraNia.Model.Structure.Test>> data =
                                   ZalraNia.Model.SettingsProvider.ZalraNiaSettings.ImportVal6File(result.ToList(), this.Model.CurrentUser);
                                        filesToDel = result.ToList();

                                        // A null or empty result shows no dialog and only closes
                                        // the busy content.
                                        if (data != null && data.Count > 0)
                                        {
                                            var model = new ViewModel.ImportTestsViewModel(data);

                                            // On confirm, the dialog closes and a new busy content
                                            // is shown. The context is closed before the selected
                                            // tests are imported on a background task. The data
                                            // source is then refreshed through the dispatcher.
                                            model.OnConfirmRequest = new ViewModel.RelayCommand<object>((z) =>
                                            {
                                                model.CloseModalWindow();
                                                Model.BusyWindowContent = null;
                                                // The lambdas capture the variable, not its value.
                                                // After this reassignment, the close on the refresh
                                                // path acts on this new busy content.
                                                busyContent = new ViewModel.BusyContentViewModel();
                                                busyContent.Message =
                                                    ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                                                               "ParsingCustomer");
                                                Model.BusyWindowContent = busyContent;
                                                Task.Factory.StartNew(() =>
                                                {
                                                    Model.CloseContext();
                                                    model.ImportSelectedTests();
                                                }).ContinueWith(
                                                    (y) => this.Dispatcher.BeginInvoke(new Action(() =>
                                                        {

                                                            Model.RefreshDataSource();
                                                            busyContent.CloseModalWindow();
                                                        }), null));
                                                
                                            });

                                            Model.MainModalDialog = model;
                                        }

                                        // Reached in both outcomes: right after the tests dialog
                                        // is assigned, or when no tests were found.
                                        busyContent.CloseModalWindow();
                                        this.Model.BusyWindowContent = null;

                                    }

                                    // Forces a collection and waits for finalizers before deleting
                                    // the files.
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();

                                    foreach (string s in result)
                                    {
                                        // Only paths containing "tmpPATFILE" are deleted. A failed
                                        // delete is ignored, so the remaining files are still
                                        // tried.
                                        if (s.Contains("tmpPATFILE"))
                                        {
                                            try
                                            {
                                                System.IO.File.Delete(s);
                                            }
                                            catch (Exception er)
                                            { }
                                        }

                                    }
                                  }
                                  catch (Exception ex)
                                  {
                                      // Any failure in the continuation is logged and the busy
                                      // content is closed.
                                      Logger.LogError(ex);
                                      busyContent.CloseModalWindow();
                                      this.Model.BusyWindowContent = null;
                                  }
                                });

                }
                else
                {
                    busyContent.CloseModalWindow();
                    Model.BusyWindowContent = null;
                }
            }
            catch (Exception er)
            {
                // Re-enables the window in case the failure happened while the reader dialog had
                // it disabled. Any open busy content or main modal dialog is then closed.
                Logger.LogError(er);
                this.IsEnabled = true;
                if (this.Model.BusyWindowContent != null) Model.BusyWindowContent.CloseModalWindow();
                if (this.Model.MainModalDialog != null) Model.MainModalDialog.CloseModalWindow();

            }
        }

        /// <summary>
        /// Written only by readerWindow_FormClosing and read by OnDownloadDataClick after
        /// ShowDialog returns.
        /// </summary>
        private List<string> RetrivedFiles;
        /// <summary>
        /// Raised on each close attempt of the reader form. The last RetrievedFiles value seen
        /// before it closes is the one imported.
        /// </summary>
        private void readerWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (sender != null && sender is Reader5.OdczytZMiernika.frmReadFromMeter)
            {
                this.RetrivedFiles = ((Reader5.OdczytZMiernika.frmReadFromMeter)sender).RetrievedFiles;
            }

        }

        /// <summary>
        /// Does nothing when Model is null. Otherwise it shows a customer chooser that can include
        /// tests, and does all the sending work inside that chooser's confirm command.
        /// </summary>
        private void OnSendDataClick(object sender, RoutedEventArgs e)
        {

            if (this.Model != null)
            {
                // Each key is the path returned by CreateClientDatabase and each value is the
                // customer's name. Dictionary.Add throws on a repeated path; the catch below logs
                // the exception, and the sender dialog does not open.
                Dictionary<string, string> fileList = new Dictionary<string, string>();
                ViewModel.SelectCustomerViewModel modal = new ViewModel.SelectCustomerViewModel();
                modal.WithTests =
                    ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Tests");
                modal.IsTestAvailable = true;
                modal.Caption =
                    ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                               "SelectCustomer");
                // On confirm, the chooser closes and a "Sending" busy content replaces any earlier
                // one. The rest is queued on the dispatcher, so it runs after this handler
                // returns.
                modal.OnConfirmRequest = new ViewModel.RelayCommand<object>((y) =>
                {

                    modal.CloseModalWindow();
                    Model.BusyWindowContent = null;
                    ViewModel.BusyContentViewModel busyContent = new ViewModel.BusyContentViewModel()
                    {
                        Caption =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                                       "PleaseWait"),
                        Message =
                            ZalraNia.Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs",
                                                                                       "Sending")
                    };

                    Model.BusyWindowContent = busyContent;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {

                            // The current customer context is switched to the single
                            // SelectedCustomer before any files are built.
                            Model.ChangeCustomerContext(modal.GetCustomrContext(modal.SelectedCustomer));
                            // A multi-selection takes precedence. Each selected customer gets its
                            // own client database, built with or without tests according to
                            // IncludeTests.
                            if (modal.SelectedCustomers != null && modal.SelectedCustomers.Count > 0)
                            {
                                foreach (ZalraNia.Model.Structure.Tree tree in modal.SelectedCustomers)
                                {
                                    fileList.Add(
                                        ZalraNia.Model.DatabaseEngine.PatContextToClientConverter.CreateClientDatabase(
                                            modal.GetCustomrContext(tree), modal.IncludeTests), tree.Name);
                                }
                            }
                            else if (modal.SelectedCustomer != null)

                                fileList.Add(
                                    ZalraNia.Model.DatabaseEngine.PatContextToClientConverter.CreateClientDatabase(
                                        modal.GetCustomrContext(modal.SelectedCustomer), modal.IncludeTests),
                                    modal.SelectedCustomer.Name);
                            // Sending searches only the Telbetor3G group, with no model list,
                            // unlike downloading.
                            Reader5.ReaderSettings readerSettings = new Reader5.ReaderSettings();
                            // Sending searches only the Telbetor3G group, with no model list,
                            // unlike downloading.
                            readerSettings.SearchType = Reader5.ReaderSettings.DetectionType.Automatic;
                            readerSettings.SearchGroup = new List<Reader5.ReaderSettings.MeterGroup>();
                            readerSettings.SearchGroup.Add(Reader5.ReaderSettings.MeterGroup.Telbetor3G);
                            readerSettings.DefaultOutputDirectory =
                                ZalraNia.Model.SettingsProvider.ZalraNiaSettings.GetDefaultMeterOutputDirectory();
                            Reader5.SendStructure.SenderForm sendForm =
                                new Reader5.SendStructure.
                                        SenderForm(PrepareKryptonManager(),
                                                   !string.IsNullOrEmpty(Properties.Settings.Default.Lang)
                                                       ? Properties.Settings.Default.Lang.Substring(
                                                           Properties.Settings.Default.Lang.Length -
                                                           2, 2)
                                                       : "EN", fileList, readerSettings);
                            // The sender receives both PIN delegates, while the reader is given
                            // GetPatPin through its constructor.
                            sendForm.SetPinDelegate = SettingsProvider.ZalraNiaSettings.SetPatPin;
                            sendForm.GetPinDelegate = SettingsProvider.ZalraNiaSettings.GetPatPin;
                            sendForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                            modal.CloseModalWindow();

                            // The busy content is closed before the blocking sender dialog opens,
                            // so it never sits under that dialog.
                            busyContent.CloseModalWindow();
                            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
                            System.Windows.Forms.NativeWindow win = new System.Windows.Forms.NativeWindow();
                            win.AssignHandle(helper.Handle);
                            // The same owner wrapping and disable/re-enable pattern as the
                            // download path. The window stays disabled until ShowDialog returns.
                            this.IsEnabled = false;

                            sendForm.ShowDialog(win);
                            this.IsEnabled = true;
                        }
                        catch (Exception er) { Logger.LogError(er); }
                    }), null);

                });

                // Showing the chooser through MainModalDialog is the only step done on the click
                // itself.
                this.Model.MainModalDialog = modal;
            }
        }

        /// <summary>
        /// Records which item printing should use. When both conditions hold, the later assignment
        /// wins.
        /// </summary>
        private void MainForm_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus leaving the tree sets the tree's selected node as the item to print.
            if (e.Source is TreeView)
            {
                this.Model.SelectedItemToPrint = this.Model.SelectedNode;
            }
            // For a ContentControl, ToString includes its Content's text, so this matches controls
            // whose content is a NodeChildsViewModel. That view model's SelectedChild then becomes
            // the item to print.
            if (e.Source.ToString().Contains("NodeChildsViewModel"))
            {
                this.Model.SelectedItemToPrint = ((e.Source as ContentControl).Content as ViewModel.NodeChildsViewModel).SelectedChild;
            }

        }
    }
}
