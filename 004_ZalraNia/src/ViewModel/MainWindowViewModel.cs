/*
 * Drives the main window of a WPF app. It holds the open customer database context (_dbContext),
 * the selected tree node and the view model shown in the content area, and it exposes its actions
 * as ICommand properties, most of them RelayCommands built in the constructor. Most commands
 * create a modal view model, wire its confirm and cancel commands, and show it by assigning
 * MainModalDialog; long work shows a BusyContentViewModel through BusyWindowContent and runs on a
 * thread or task. Assigning SelectedNode is the hub: it picks a tests or children view for the
 * node, hooks its events, and mirrors the node into the static SelectedElementToPrint that the
 * report commands read. Switching customers goes through ChangeCustomerContext or
 * RefreshDataSource, which replace _dbContext and raise CustomersList. Settings-level edits go
 * through ZalraNiaSettings.SettingsContext, with SaveChanges on confirm and CancelChanges on
 * cancel.
 */
using System;
using System.Linq;
using System.Printing;
using System.Windows.Input;
using Ionic.Zip;
using ZalraNia.Helpers;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.DatabaseEngine.Import;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Properties;
using ZalraNia.View;
using ZalraNia.ViewModel.Importer;
using ZalraNia.ViewModel.Labels;
using ZalraNia.ViewModel.Reports;
using System.Diagnostics;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using ZalraNia.Model.DatabaseEngine.Export;

namespace ZalraNia.ViewModel
{
    public class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Created first in the constructor and passed to UpdateViewModel, which receives it as its
        /// constructor argument.
        /// </summary>
        public NotyficationViewModel Notyfication { get; private set; }

        /// <summary>
        /// Disposes the current customer context but keeps the _dbContext reference. ImportFromVal6
        /// calls it just before ImportSelectedTests, and RefreshDataSource then replaces the
        /// reference through GetContext. A failure while disposing is logged at info level and
        /// swallowed, so the caller carries on.
        /// </summary>
        public void CloseContext()
        {
            try
            {
                if (_dbContext != null)
                {
                    _dbContext.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.LogInfo("Could not clean context.\n" + ex.Message);
            }
        }

        public ToolTipViewModel ToolTipViewModel { get; private set; }

        /// <summary>
        /// Computed on every read from Registration.IsDemo, so no change notification is needed or
        /// raised for it here.
        /// </summary>
        public bool IsRegistrationValid
        {
            get
            {
                    return (!Registration.IsDemo);
            }
        }

        private bool _HasDatabase;
        /// <summary>
        /// Recomputed on every read from the customer count kept by the settings layer, so it
        /// follows customers created or deleted elsewhere. The setter ignores the assigned value
        /// and only raises PropertyChanged, which makes bindings read the getter again;
        /// OnCustomerDeletionRequest assigns it for that reason.
        /// </summary>
        public bool HasDatabase
        {
            get
            {
                int count = ZalraNiaSettings.GetCurrentCustomerCount();
                _HasDatabase = (count > 0);
                return _HasDatabase;
            }
            set
            {
                RaisePropertyChanged("HasDatabase");
            }
        }

        private bool _isBusy;
        /// <summary>
        /// Set to true and back to false inside the SelectedNode setter around building the content
        /// view, for any node that is not a customer.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private RelayCommand<object> _onLabelPrintRequest;
        public ICommand OnLabelPrinterRequest
        {
            get
            {
                return _onLabelPrintRequest;
            }
            set
            {
                _onLabelPrintRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnLabelPrinterRequest");
            }
        }


        private RelayCommand<object> _onMeterViewerRequest;
        public ICommand OnMeterViewerRequest
        {
            get
            {
                return _onMeterViewerRequest;
            }
            set
            {
                _onMeterViewerRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnMeterViewerRequest");
            }
        }

        private ObservableObject _currentNodeContext;
        /// <summary>
        /// The view model shown in the main content area: a NodeTestsViewModel for device-like
        /// nodes, a NodeChildsViewModel for other nodes, or a SearchResultViewModel after a search.
        /// Several commands check its runtime type to decide which node they act on, and the search
        /// handlers cast it back to SearchResultViewModel.
        /// </summary>
        public ObservableObject CurrentNodeContext
        {
            get
            {
                return _currentNodeContext;
            }
            set
            {
                _currentNodeContext = value;
                RaisePropertyChanged("CurrentNodeContext");
            }
        }

        private ModalViewModel _currentModalContent;
        /// <summary>
        /// Assigning a view model here is how the modal dialogs of this class are shown. Each
        /// dialog closes itself through CloseModalWindow on its own instance, usually from its
        /// confirm or cancel command.
        /// </summary>
        public ModalViewModel MainModalDialog
        {
            get
            {
                return _currentModalContent;
            }
            set
            {
                _currentModalContent = value;
                RaisePropertyChanged("MainModalDialog");
            }
        }

        private BusyContentViewModel _busyContent;
        /// <summary>
        /// Holds the please-wait overlay while long work runs. Callers assign it before starting
        /// the work and set it back to null when the work ends.
        /// </summary>
        public BusyContentViewModel BusyWindowContent
        {
            get
            {
                return _busyContent;
            }
            set
            {
                _busyContent = value;
                RaisePropertyChanged("BusyWindowContent");
            }
        }

        /// <summary>
        /// Context of the currently open customer database. It is replaced by
        /// ChangeCustomerContext, NewCustomer, RefreshDataSource and by opening a search hit of
        /// another customer, and it is set to null when the current customer is deleted.
        /// </summary>
        private IDatabaseContext _dbContext;

        private OptionsViewModel _options;
        public OptionsViewModel Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
                RaisePropertyChanged("Options");
            }
        }

        private bool _isMenuOpened;

        /// <summary>
        /// Opening the menu first calls Options.SetIndexesToRaport, so Options must already exist;
        /// the constructor creates it before any command can open the menu. Closing the menu only
        /// stores the flag and raises the notification.
        /// </summary>
        public bool IsMenuOpened
        {
            get
            {
                return _isMenuOpened;
            }
            set
            {
                if (value)
                {
                    this.Options.SetIndexesToRaport();
                }
                _isMenuOpened = value;
                RaisePropertyChanged("IsMenuOpened");
            }
        }

        private RelayCommand<object> _onCancelExit;
        public ICommand OnCancelExit
        {
            get
            {
                return _onCancelExit;
            }
            set
            {
                _onCancelExit = (RelayCommand<object>)value;
                RaisePropertyChanged("OnCancelExit");
            }
        }

        private RelayCommand<object> _onApplicationExit;
        public ICommand OnApplicationExit
        {
            get
            {
                return _onApplicationExit;
            }
            set
            {
                _onApplicationExit = (RelayCommand<object>)value;
                RaisePropertyChanged("OnApplicationExit");
            }
        }

        private RelayCommand<object> _createBackup;
        public ICommand CreateBackup
        {
            get
            {
                return _createBackup;
            }
            set
            {
                _createBackup = (RelayCommand<object>)value;
                RaisePropertyChanged("CreateBackup");
            }
        }

        private RelayCommand<object> _loadBackup;
        public ICommand LoadBackup
        {
            get
            {
                return _loadBackup;
            }
            set
            {
                _loadBackup = (RelayCommand<object>)value;
                RaisePropertyChanged("LoadBackup");
            }
        }

        private RelayCommand<object> _onRenderLAbelRequest;
        public ICommand OnRenderLAbelRequest
        {
            get
            {
                return _onRenderLAbelRequest;
            }
            set
            {
                _onRenderLAbelRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnRenderLAbelRequest");
            }
        }
        /// <summary>
        /// Root used by the standard PAT document command. It starts as an empty Tree and is
        /// replaced only when the content view is a children or tests view at the time the command
        /// runs.
        /// </summary>
        public Tree SelectedItemToPrint = new Tree();

        /// <summary>
        /// Static copy of the selected node, written by both the getter and the setter of
        /// SelectedNode. The report commands read it instead of SelectedNode, and being static it
        /// is shared by every instance of this class.
        /// </summary>
        public static Tree SelectedElementToPrint { get; set; }

        public bool IsFocusable { get; set; } 
        private void PrepareSoftwareTest()
        {

        }
        /// <summary>
        /// Wires the window in a fixed order: notification and tooltip models, settings context and
        /// language, a one-time notice window, the commands, then the customer context and its node
        /// status. Everything runs inside one try, so an exception part way through is logged and
        /// leaves the later commands unassigned. Two background tasks start near the end: the
        /// import from the older program and the update check.
        /// </summary>
        public MainWindowViewModel()
        {
            try
            {
                Notyfication = new NotyficationViewModel();

                this.ToolTipViewModel = new ToolTipViewModel();
                // Created here but run only near the end of the constructor on a background task,
                // after the commands and the customer context exist.
                OldPATplusImporter importer = new OldPATplusImporter();
                //add listener if current customer will be deleted;
                ZalraNiaSettings.CurrentCustomerDeleted += OnCurrentCustomerDeleted;
                //create viewmodel for settings, remotion, language etc
                ZalraNiaSettings.CreateSettingsContext();
                //if current language doesnt exist, first language in the directory will be set
                ZalraNiaSettings.Lang = LangProvider.CreateLangProvider();

                // The notice window is shown only while the settings store has no entry with key
                // DisplayPatAnalizaMessage. It receives the settings context, so an entry it adds
                // keeps it from appearing on later starts; ShowDialog blocks the constructor until
                // it is closed.
                var dbSetting = SettingsDBContext.GetSettingsContext();
                if (dbSetting.Settings.Where(x => x.Key == "DisplayPatAnalizaMessage").FirstOrDefault() == null)
                {
                    new PatAnalyseReleasedWindow(dbSetting)
                    {
                        WindowStyle = WindowStyle.None,
                        WindowState = WindowState.Normal,
                        ResizeMode = ResizeMode.NoResize,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    }.ShowDialog();
                }
                #region Commands that export data to client file
                // Exports the current customer to a .client file without tests (second argument
                // false). The converter builds the file and returns its path, which is then copied
                // over the chosen file with overwrite enabled. The work runs on a plain thread so
                // the UI stays responsive, and the overlay is closed in finally whether the copy
                // succeeded or not; errors are only logged.
                this.OnCreateClientFile = new RelayCommand<object>(x =>
                {
                    //Show dialog box
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "PAT Client|*.client";
                    bool? result = dlg.ShowDialog();
                    // ShowDialog returns true only when the user confirms a file name; a cancelled
                    // dialog returns false and the command ends without exporting.
                    if ((bool)result)
                    {
                        var viewModel = new BusyContentViewModel()
                        {
                            Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                            Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Export")
                        };
                        this.BusyWindowContent = viewModel;
                        Thread th = new Thread(delegate()
                        {
                            try
                            {
                                //Copy output file to selected path
                                File.Copy(PatContextToClientConverter.CreateClientDatabase(_dbContext, false), dlg.FileName, true);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError(ex);
                            }
                            finally
                            {
                                viewModel.CloseModalWindow();
                                this.BusyWindowContent = null;
                            }
                        });
                        th.Start();
                    }
                });
                #endregion

                #region Commands that export data to client file
                // Same flow as OnCreateClientFile, except that true is passed to the converter so
                // the exported client file also carries the tests.
                this.OnCreateClientFileWithTests = new RelayCommand<object>(x =>
                {
                    //Show dialog box
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "PAT Client|*.client";
                    bool? result = dlg.ShowDialog();
                    if ((bool)result)
                    {
                        var viewModel = new BusyContentViewModel()
                        {
                            Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                            Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Export")
                        };
                        this.BusyWindowContent = viewModel;
                        Thread th = new Thread(delegate()
                        {
                            try
                            {
                                //Copy output file to selected path
                                File.Copy(PatContextToClientConverter.CreateClientDatabase(_dbContext,true), dlg.FileName, true);
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError(ex);
                            }
                            finally
                            {
                                viewModel.CloseModalWindow();
                                this.BusyWindowContent = null;
                            }
                        });
                        th.Start();
                    }
                });
                #endregion
                //
                //Init options
                //
                this.Options = new OptionsViewModel();
                //
                //Command printing labels
                //

                _onRenderLAbelRequest = new RelayCommand<object>(x => {
                    // Builds a code label dialog for the selected node; confirm prints and then
                    // closes the dialog. Any exception while building the label view model is
                    // shown to the user as the no supported printer message instead of being
                    // logged.
                    try
                    {
                        CodeLabelViewModel modal = new CodeLabelViewModel(this.SelectedNode);
                        modal.OnConfirmRequest = new RelayCommand<object>(y =>
                        {
                            modal.PrintDocument();
                            modal.CloseModalWindow();
                        });
                        this.MainModalDialog = modal;
                    }
                    catch (Exception ex)
                    {

                        {
                            InformationBoxViewModel modal = new InformationBoxViewModel();
                            modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoSupportedPrinter");
                            modal.Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoSupportedPrinterMsg");
                            modal.OnConfirmRequest = new RelayCommand<object>(y =>
                            {
                                modal.CloseModalWindow();
                            });
                            this.MainModalDialog = modal;
                        }
                    }
                });

                //
                //Event that allow to change automatically view of navigation treee etc
                //
                this.Options.OptionsChanged += OnOptionsChanged;

                //
                //Show meter manager
                //
                this._onMeterViewerRequest = MeterViewer();

                // Bound to the tree view selection. An argument that is not a Tree becomes null,
                // which the SelectedNode setter stores without building a new content view.
                _selectionChanged = new RelayCommand<object>(x =>
                {
                    SelectedNode = x as Tree;
                });
                //
                //Create database context
                //
                _dbContext = ZalraNiaSettings.GetContext();
                //
                //I try to restore nodes into previous state, test are closed
                //
                ZalraNiaSettings.CheckNodesStatus(_dbContext);
                //
                //commands property section
                //
                this._newCustomerRequest = NewCustomer();
                this._requestNodeDetails = NodeDetails();
                this._onRequestAddNode = AddNode();
                this._onDeleteNodeRequest = DeleteNode();
                this._onChangeCustomer = ChangeCustomer();
                // Only raises the HasContext notification so bindings evaluate its getter against
                // the context opened just above; the assigned value is not stored.
                this.HasContext = true;
                this.OnStandardPatDocumentPrint = CreatePatDocument();
                this.OnOverallReportPrint = CreateOverallDocument();
                this.OnDetailedReportPrint = CreateDetailedDocument();
                this.OnSummaryReportPrint = CreateSummaryDocument();
                this.OnExportNode = ExportNode();
                this._onImportNode = ImportNode();
                // Opens the schedule dialog and closes the menu in the same step, so the dialog is
                // not left behind the open menu.
                _onScheduleRequest = new RelayCommand<object>(x => {
                    ScheduleViewModel modal = new ScheduleViewModel();
                    this.MainModalDialog = modal;
                    IsMenuOpened = false;
                });
                // Starts the Windows on-screen keyboard process; nothing waits for it or tracks it
                // afterwards.
                _onKeyboardRequest = new RelayCommand<object>(x => {
                    Process.Start("osk.exe");
                });
                this.OnTemplateEditorRequest = TemplateEditor();
                this._onSearchNode = SearchNode();
                this.OnShowContactPerson = ShowContactPersonManager();
                this.OnInspectorsEditor = InspectorEditor();
                // Leaves the application running and only closes the menu.
                OnCancelExit = new RelayCommand<object>(x => {
                    IsMenuOpened = false;
                });
                // Closing the main window ends the application through the window's normal close
                // path.
                OnApplicationExit = new RelayCommand<object>(x => {
                    App.PatMainWindow.Close();
                });
                // Restoring a backup waits until the user confirms the restart notice. On confirm,
                // bc_RequestFreeResources is subscribed before LoadBackupFile is called, so the
                // provider can ask for the open customer and settings contexts to be disposed
                // while it loads.
                _loadBackup = new RelayCommand<object>(x => {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "ZalraNia backup|*.spbc";
                    bool? result = dlg.ShowDialog();
                    if ((bool)result)
                    {
                        InformationBoxViewModel modal = new InformationBoxViewModel();
                        modal.Caption = "Info";
                        modal.Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "RestartRequired");
                        modal.OnConfirmRequest = new RelayCommand<object>(y =>
                        {
                            modal.CloseModalWindow();

                            BackupProvider provider = new BackupProvider();
                            provider.RequestFreeResources += bc_RequestFreeResources;
                            provider.LoadBackupFile(dlg.FileName);
                        });
                        MainModalDialog = modal;
                    }
                });
                // Writes the backup on the UI thread when the user confirms a file name; no busy
                // overlay is shown and no context is released first.
                _createBackup = new RelayCommand<object>(x => {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "ZalraNia backup|*.spbc";
                    bool? result = dlg.ShowDialog();
                    if ((bool)result)
                    {
                        var bc = new BackupProvider();
                        bc.CreateBackupFile(dlg.FileName);
                    }
                });
                // Imports data from the older program on a pool task. On failure the error is
                // logged and a plain message dialog with fixed English text is shown through
                // MainModalDialog.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        importer.Import();
                    }
                    catch (Exception ad)
                    {
                        Logger.LogError(ad);
                        var modal = new ModalViewModel();
                        modal.Caption = "Unable to import data from old PatPlus";
                        modal.Message = "ZalraNia was unable to import data. Try run program as an administrator.";
                        modal.OnConfirmRequest = new RelayCommand<object>(y =>
                        {
                            modal.CloseModalWindow();
                        });
                        this.MainModalDialog = modal;
                    }

                });

                //
                //Command printing labels
                //
                _onLabelPrintRequest = new RelayCommand<object>(x =>
                {
                    // Standard label for the selected node. Confirm prints but leaves the dialog
                    // open, unlike the code label command. A failure while building the label view
                    // model falls back to the same no supported printer message.
                    try
                    {
                        StandardPatLabelViewModel labelTest = new StandardPatLabelViewModel(this.SelectedNode);
                        labelTest.OnConfirmRequest = new RelayCommand<object>(y =>
                        {
                            labelTest.PrintDocument();
                        });
                        this.MainModalDialog = labelTest;
                    }catch (Exception ex)
                    {


                        {
                            InformationBoxViewModel modal = new InformationBoxViewModel();
                            modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoSupportedPrinter");
                            modal.Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoSupportedPrinterMsg");
                            modal.OnConfirmRequest = new RelayCommand<object>(y =>
                            {
                                modal.CloseModalWindow();
                            });
                            this.MainModalDialog = modal;
                        }
                    }
                });

                // Edits the logged-in inspector. Inspectors live in the shared settings context,
                // so confirm saves and cancel reverts every pending change in that context.
                this._onManageAccount = new RelayCommand<object>(x =>
                {
                    ManageAccountViewModel modal = new ManageAccountViewModel(this.CurrentUser);
                    modal.OnConfirmRequest = new RelayCommand<object>(y =>
                    {
                        ZalraNiaSettings.SettingsContext.SaveChanges();
                        modal.CloseModalWindow();
                    });
                    modal.OnCancelRequest = new RelayCommand<object>(y =>
                    {
                        ZalraNiaSettings.SettingsContext.CancelChanges();
                        modal.CloseModalWindow();
                    });
                    this.MainModalDialog = modal;
                });

                // Created before the update check starts so that the two callbacks below have an
                // object to write to.
                _updater = new UpdateViewModel(this.Notyfication);

                //check app version
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // HasUpdate reports through two callbacks: the first sets the updater's
                        // Value, the second the path of a downloaded file. Any exception from the
                        // check is logged and the window keeps working.
                        PatTools.HasUpdate(x =>
                        {
                                _updater.Value = x;
                        },y =>
                        {
                            _updater.DownloadedFilePath = y;
                        });
                    }
                    catch (Exception ad)
                    {
                        Logger.LogInfo("Could not perform update");
                        Logger.LogError(ad);
                    }
                });
            }
            catch (Exception a)
            {
                Logger.LogInfo("Unable to create MainWindowViewModel!");
                Logger.LogError(a);
            }
        }

        /// <summary>
        /// Disposes the customer context and then the settings context when the backup provider
        /// asks for it. The references are left in place after disposal; the restart notice shown
        /// before loading tells the user the program must be restarted.
        /// </summary>
        void bc_RequestFreeResources(object sender, EventArgs e)
        {
            try
            {
                //free resources
                if (_dbContext != null)
                {
                    _dbContext.Dispose();
                }
                if (ZalraNiaSettings.SettingsContext != null)
                {
                    ZalraNiaSettings.SettingsContext.Dispose();
                }
            }
            catch (Exception f)
            {
                Logger.LogError(f);
            }
        }

        /// <summary>
        /// Counts inspectors that may use the program, that is ProgramOnlyInspector or
        /// FullInspector. More than one opens a login dialog, exactly one is logged in directly,
        /// and zero leaves CurrentUser unchanged. For example, one full and one program-only
        /// inspector give a count of 2 and the dialog.
        /// </summary>
        public void CheckForLogin()
        {
            try
            {
                int inspectors = ZalraNiaSettings.SettingsContext.Inspectors.Where(i => i.Type == InspectorType.ProgramOnlyInspector || i.Type == InspectorType.FullInspector).Count();
                if (inspectors > 1)
                {
                    //if there are more than one inspectore, display message "Select Inspector"
                    LoginViewModel modal = new LoginViewModel();
                    modal.OnConfirmRequest = new RelayCommand<object>(x =>
                    {
                        // Casts the current MainModalDialog back to LoginViewModel to read the
                        // chosen inspector, then closes that dialog.
                        CurrentUser = ((LoginViewModel)MainModalDialog).User;
                        this.MainModalDialog.CloseModalWindow();
                    });
                    this.MainModalDialog = modal;
                }
                else if (inspectors == 1)
                {
                    //if there is only one program inspector then do not display message and login automatically

                    CurrentUser = ZalraNiaSettings.SettingsContext.Inspectors.Where(i => i.Type == InspectorType.ProgramOnlyInspector || i.Type == InspectorType.FullInspector).FirstOrDefault();
                }
            }
            catch (Exception g)
            {
                Logger.LogError(g);
            }

        }

        private UpdateViewModel _updater;
        public UpdateViewModel Updater
        {
            get
            {
                return _updater;
            }
            set
            {
                _updater = value;
                this.RaisePropertyChanged("Updater");
            }
        }

        private RelayCommand<object> _onManageAccount;
        public ICommand OnManageAccount
        {
            get
            {
                return _onManageAccount;
            }
            set
            {
                _onManageAccount = (RelayCommand<object>)value;
                RaisePropertyChanged("OnManageAccount");
            }
        }

        /// <summary>
        /// Only a FullInspector may open the inspectors editor; edits go through the settings
        /// context, saved on confirm and reverted on cancel. A logged-in user of any other type
        /// gets the unauthorized message, and with no user logged in the command does nothing.
        /// </summary>
        private RelayCommand<object> InspectorEditor()
        {
            return new RelayCommand<object>
                (x =>
                {
                    if (CurrentUser != null && CurrentUser.Type == InspectorType.FullInspector)
                    {
                        InspectorsEditorViewModel modal = new InspectorsEditorViewModel();
                        modal.OnConfirmRequest = new RelayCommand<object>(y =>
                        {
                            ZalraNiaSettings.SettingsContext.SaveChanges();
                            modal.CloseModalWindow();
                        });
                        modal.OnCancelRequest = new RelayCommand<object>(y =>
                        {
                            ZalraNiaSettings.SettingsContext.CancelChanges();
                            modal.CloseModalWindow();
                        });
                        this.MainModalDialog = modal;
                    }
                    else
                    {
                        if (CurrentUser!= null)
                        {
                            var modal = new ModalViewModel();
                            modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Unauthorized");
                            modal.Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "UnauthorizedMsg");
                            modal.OnConfirmRequest = new RelayCommand<object>(y =>
                            {
                                modal.CloseModalWindow();
                            });
                            this.MainModalDialog = modal;
                        }
                    }
                });
        }

        private RelayCommand<object> _onInspectorsEditor;
        public ICommand OnInspectorsEditor
        {
            get
            {
                return _onInspectorsEditor;
            }
            set
            {
                _onInspectorsEditor = (RelayCommand<object>)value;
                RaisePropertyChanged("OnInspectorsEditor");
            }
        }

        private Inspector _currentUser;
        /// <summary>
        /// Inspector set by CheckForLogin. It gates the inspectors editor, is edited by the account
        /// dialog and is passed to ImportVal6File.
        /// </summary>
        public Inspector CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                _currentUser = value;
                this.RaisePropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// Contact persons are edited inside the settings context; confirm saves and cancel reverts
        /// all pending settings changes, not only this dialog's.
        /// </summary>
        private RelayCommand<object> ShowContactPersonManager()
        {
            return new RelayCommand<object>(x => {
                ContactPersonsViewModel modal = new ContactPersonsViewModel();
                modal.Caption = string.Empty;
                modal.OnConfirmRequest = new RelayCommand<object>(y => {
                    ZalraNiaSettings.SettingsContext.SaveChanges();
                    modal.CloseModalWindow();
                });
                modal.OnCancelRequest = new RelayCommand<object>(y => {
                    ZalraNiaSettings.SettingsContext.CancelChanges();
                    modal.CloseModalWindow();
                });
                this.MainModalDialog = modal;
            });
        }

        private RelayCommand<object> _onShowContactPerson;
        public ICommand OnShowContactPerson
        {
            get
            {
                return _onShowContactPerson;
            }
            set
            {
                _onShowContactPerson = (RelayCommand<object>)value;
                RaisePropertyChanged("OnShowContactPerson");
            }
        }

        /// <summary>
        /// Search command, also handed to every content view built in SelectedNode so those views
        /// open the same search dialog.
        /// </summary>
        private RelayCommand<object> _onSearchNode;


        /// <summary>
        /// Copies each choice from the search dialog into a SearchSettings and runs SearchOnly on
        /// one context or on every customer context. The results replace CurrentNodeContext with a
        /// SearchResultViewModel, and its two events are hooked so that opening a hit or going back
        /// returns to the tree view.
        /// </summary>
        private RelayCommand<object> SearchNode()
        {
            return new RelayCommand<object>(x => {
                SearchDialogViewModel model = new SearchDialogViewModel();
                model.OnConfirmRequest = new RelayCommand<object>(y => {
                    SearchSettings Settings = new SearchSettings();
                    Settings.Phrase = model.SearchPhrase;
                    Settings.IncludeTestDate = model.IncludeTestDate;
                    Settings.IncludeRestValues = model.IncludeRestValues;
                    Settings.IncludeName = model.IncludeName;
                    Settings.IncludeId = model.IncludeId;
                    Settings.IncludeAddDate = model.IncludeAddDate;
                    Settings.IncludeSearchNext = model.IncludeNextDate;
                    Settings.IncludeSearchPrevious = model.IncludePreviousDate;
                    Settings.IncludeSearchDate = model.IncludeDate;
                    
                    Settings.DateFrom = model.DateFrom;
                    Settings.DateTo = model.DateTo;

                    SearchResultViewModel result = new SearchResultViewModel();
                    // Searching all customers asks each customer context and keeps only those with
                    // at least one hit. For example, three customers with 0, 2 and 5 hits give a
                    // list of two pairs.
                    if (model.SearchInAllCustomers)
                    {                        
                        ObservableCollection<KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>> custList =
                            new ObservableCollection<KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>>();
                        foreach (IDatabaseContext customer in ZalraNiaSettings.GetCustomerContexts())
                        {
                            ObservableCollection<Tree> temp = customer.SearchOnly(Settings);
                            if (temp != null && temp.Count > 0)
                                custList.Add(new KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>(customer, temp));
                        }
                        result.Contexts = custList;
                        CurrentNodeContext = result;
                        model.CloseModalWindow();
                    }
                    else
                    {
                        // Searching only the current customer adds its context even when the
                        // result is empty, so the result view gets exactly one entry.
                        ObservableCollection<Tree> temp = _dbContext.SearchOnly(Settings);
                        result.Contexts.Add(new KeyValuePair<IDatabaseContext, ObservableCollection<Tree>>(
                            _dbContext, 
                            temp));
                        CurrentNodeContext = result;
                        model.CloseModalWindow();
                    }
                    // The handlers are attached after CurrentNodeContext is set to this result
                    // view. Both handlers detach themselves by casting CurrentNodeContext, so this
                    // result view has to still be current when they run.
                    result.OnPreviousContentRequest += searchViewModel_OnPreviousContentRequest;
                    result.OnNodeSelectionChanged += searchViewModel_OnNodeSelectionChanged;
                });
                this.MainModalDialog = model;
            });
        }

        /// <summary>
        /// Raised when a search hit is opened, with the node that was selected before the switch as
        /// sender.
        /// </summary>
        public event EventHandler RequestTreeExpand;

        /// <summary>
        /// The sender is the context that owns the chosen hit. The current context's pending
        /// changes are applied first, then _dbContext switches to the sender and CurrentCustomer
        /// follows; assigning the hit to SelectedNode rebuilds the content view around it. A sender
        /// that is not a context is ignored and the handlers stay attached.
        /// </summary>
        private void searchViewModel_OnNodeSelectionChanged(object sender, TreeEventHandler e)
        {
            if (sender is IDatabaseContext)
            {
                ((SearchResultViewModel)CurrentNodeContext).OnPreviousContentRequest -= searchViewModel_OnPreviousContentRequest;
                ((SearchResultViewModel)CurrentNodeContext).OnNodeSelectionChanged -= searchViewModel_OnNodeSelectionChanged;
                _dbContext.ApplyChanges();
                _dbContext = sender as IDatabaseContext;
                this.CurrentCustomer = _dbContext.Customer;
                if (RequestTreeExpand != null)
                {
                    RequestTreeExpand(this.SelectedNode, EventArgs.Empty);
                }
                SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// Leaves the search view by selecting the parent of the selected node, or the customer
        /// root when the node has no parent; assigning SelectedNode builds the tree content view
        /// again.
        /// </summary>
        private void searchViewModel_OnPreviousContentRequest(object sender, EventArgs e)
        {
            ((SearchResultViewModel)CurrentNodeContext).OnPreviousContentRequest -= searchViewModel_OnPreviousContentRequest;
            ((SearchResultViewModel)CurrentNodeContext).OnNodeSelectionChanged -= searchViewModel_OnNodeSelectionChanged;
            if (SelectedNode.Parent != null)
            {
                SelectedNode = SelectedNode.Parent;
            }
            else
            {
                SelectedNode = _dbContext.Customer;
            }

        }

        /// <summary>
        /// Templates are edited inside the settings context; confirm saves, cancel reverts every
        /// pending settings change.
        /// </summary>
        private RelayCommand<object> TemplateEditor()
        {
            return new RelayCommand<object>(x=>{
                TemplateEditorViewModel modal = new TemplateEditorViewModel();
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("MainForm", "TemplateEditor");
                modal.OnConfirmRequest = new RelayCommand<object>(y => {
                    ZalraNiaSettings.SettingsContext.SaveChanges();
                    modal.CloseModalWindow();
                });
                modal.OnCancelRequest = new RelayCommand<object>(y => {
                    ZalraNiaSettings.SettingsContext.CancelChanges();
                    modal.CloseModalWindow();
                });
                this.MainModalDialog = modal;
            });
        }

        /// <summary>
        /// Sends the chosen file to an importer by extension: .client, .val5 or .val6, .xls, .pat
        /// and .mdb each have their own path. The extension is lower-cased first, so the case of
        /// the file name does not matter.
        /// </summary>
        private RelayCommand<object> ImportNode()
        {
            return new RelayCommand<object>(x => {
                OpenFileDialog dlg = new OpenFileDialog();
                // The filter text names val6 but the pattern also accepts val5, and the Access
                // database is matched only by the exact file name Firmy.mdb.
                dlg.Filter = "(*.xls; *.client; *.val6; *.PAT; Firmy.mdb)|*.xls; *.client; *.val6; *.val5; *.PAT; Firmy.mdb";
                bool? result = dlg.ShowDialog();
                if ((bool)result)
                {
                    // GetExtension includes the dot, so a file named Data.PAT gives .pat and the
                    // checks work whether or not they include the dot.
                    string ext = System.IO.Path.GetExtension(dlg.FileName).ToLower();
                    if (ext.EndsWith("client"))
                    {
                        ImportFromTelbetorPATClientFile(dlg.FileName);
                    }
                    else if (ext.EndsWith("val6") || ext.EndsWith("val5"))
                    {
                        ImportFromVal6(dlg.FileName);
                    }
                    else if (ext.EndsWith("xls"))
                    {
                        ImportFromExcell(dlg.FileName);
                    }
                    else if (ext.EndsWith(".pat"))
                    {
                        // A .pat file is parsed by an external parser on a task, with output going
                        // to the default meter output directory. The parser reports a produced
                        // val6 file through Val6FilePath, which runs the val6 import; errors only
                        // close the overlay.
                        var BusyContent =
                                  new BusyContentViewModel()
                                  {
                                      Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                      Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ParsingCustomer")
                                  };
                        BusyWindowContent = BusyContent;
                        Task.Factory.StartNew(() =>
                             {

                                 Reader5.OdczytZMiernika.ParseFile task = new Reader5.OdczytZMiernika.ParseFile(dlg.FileName, "EN", ZalraNiaSettings.GetDefaultMeterOutputDirectory());
                                 task.ParseError += new Reader5.OdczytZMiernika.ParseFile.Error(parser_ParseError);
                                 task.Val6FilePath += new Reader5.OdczytZMiernika.ParseFile.FileVal6(parser_Val6FilePath);
                                 task.StartParse();
                                 // Closes the overlay captured here after StartParse returns; the
                                 // event handlers clear BusyWindowContent themselves and check it
                                 // for null first.
                                 BusyContent.CloseModalWindow();
                                 BusyWindowContent = null;
                             });
                    }
                    else if (ext.EndsWith(".mdb"))
                    {
                        ImportFromAccess(dlg.FileName);
                    }
                }
            });
        }

        /// <summary>
        /// Closes the .pat overlay before handing the produced file to ImportFromVal6, which shows
        /// its own overlay.
        /// </summary>
        private void parser_Val6FilePath(string path)
        {
            if (BusyWindowContent != null)
            {
                BusyWindowContent.CloseModalWindow();
                BusyWindowContent = null;
            }
            ImportFromVal6(path);
        }

        /// <summary>
        /// Parse errors are not shown to the user; the overlay is closed and the error value is not
        /// used.
        /// </summary>
        private void parser_ParseError(Reader5.OdczytZMiernika.ParseFile.ErrorEnum Error)
        {
            if (BusyWindowContent != null)
            {
                BusyWindowContent.CloseModalWindow();
                BusyWindowContent = null;
            }
        }



        /// <summary>
        /// Imports a .client file on a task, then in the continuation offers the imported customers
        /// in a selection dialog. When exactly one customer came in, it is preselected by name.
        /// Confirm opens that customer's database from CustomerPath and switches to it through
        /// ChangeCustomerContext; a null or empty result only closes the overlay.
        /// </summary>
        private void ImportFromTelbetorPATClientFile(string path)
        {
            var busyContent =
                            new BusyContentViewModel()
                            {
                                Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ParsingCustomer")
                            };
            this.BusyWindowContent = busyContent;
            // Captured by both lambdas. The continuation sees the list assigned inside the task
            // because ContinueWith runs it only after that task has finished.
            List<IDatabaseContext> importedList = new List<IDatabaseContext>();
            Task.Factory.StartNew(() =>
            {
                importedList = ZalraNiaSettings.ImportClientFile(new List<string>() { path });
            }).ContinueWith(y =>
            {

                if (importedList != null && importedList.Count > 0)
                {
                    //Show window with imported data
                    SelectCustomerViewModel modal = new SelectCustomerViewModel();
                    try
                    {
                        // First throws when no listed customer has the imported name; the catch
                        // logs it and the dialog opens with nothing preselected.
                        if (importedList.Count == 1)
                        {
                            //Select current customer
                            var currentcustomer = modal.CustomerList.Where(x => x.Name == importedList[0].Customer.Name).First();
                            modal.SelectedCustomer = currentcustomer;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                    }
                    modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ImportedCustomers");
                    modal.OnConfirmRequest = new RelayCommand<object>(z =>
                    {
                        //Change database context to selected contextt
                        if (modal.SelectedCustomer != null)
                        {
                            // A null context from CreateContext leaves the current customer open;
                            // the dialog closes in either case.
                            ZalraNiaContext context = ZalraNiaContext.CreateContext(modal.CustomerPath, false);
                            if (context != null)
                                ChangeCustomerContext(context);
                        }
                        modal.CloseModalWindow();
                    });
                    this.MainModalDialog = modal;
                }
                busyContent.CloseModalWindow();
                this.BusyWindowContent = null;
            });

        }

        /// <summary>
        /// A val5/val6 measurement file is parsed on a worker task, and the user picks which tests
        /// to import. Confirming closes the customer context, imports the chosen tests, and then
        /// reloads the data source through RefreshDataSourceAfter.
        /// </summary>
        private void ImportFromVal6(string path)
        {
            string pathToDelete = "";
            var busyContent =
                             new BusyContentViewModel()
                             {
                                 Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                 Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ParsingMeasurments")
                             };
            this.BusyWindowContent = busyContent;

            Task.Factory.StartNew(() =>
            {
                // Parsing runs on a pool task; the tests dialog is built from the parsed data and
                // shown by assigning MainModalDialog from that task.
                var importedData = ZalraNiaSettings.ImportVal6File(new List<string>() { path }, CurrentUser);
                pathToDelete = path;
                var model = new ImportTestsViewModel(importedData);
                model.OnConfirmRequest = new RelayCommand<object>(z =>
                {
                    model.CloseModalWindow();
                    // A new overlay replaces the captured one, since the first overlay is closed
                    // as soon as the tests dialog is shown.
                    busyContent = new BusyContentViewModel()
                    {
                        Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                        Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ParsingMeasurments")
                    };
                    // On confirm the import runs on its own task: the customer context is disposed
                    // before ImportSelectedTests, RefreshDataSourceAfter then reopens a context
                    // through GetContext and reselects its customer, and the last step closes the
                    // overlay.
                    Task.Factory.StartNew(() =>
                    {
                        BusyWindowContent = busyContent;
                        CloseContext();
                        model.ImportSelectedTests();
                    }).ContinueWith(RefreshDataSourceAfter).ContinueWith(x =>
                    {
                        busyContent.CloseModalWindow();
                    });
                });
                // The parse overlay closes once the tests dialog is ready; the continuation below
                // then clears BusyWindowContent.
                busyContent.CloseModalWindow();
                this.MainModalDialog = model;
            }).ContinueWith(y =>
            {
                this.BusyWindowContent = null;
            });
            if (!String.IsNullOrWhiteSpace(pathToDelete))
                File.Delete(pathToDelete);
        }

        /// <summary>
        /// Adapter that matches the Task parameter ContinueWith needs. The antecedent task is
        /// ignored, so RefreshDataSource runs whether the import finished normally or faulted.
        /// </summary>
        private void RefreshDataSourceAfter(Task o)
        {
            RefreshDataSource();
        }

        /// <summary>
        /// The Excel importer dialog is built on the calling thread, so the overlay is closed
        /// before the user sees the dialog. Confirm runs BeginImport with the dialog's settings;
        /// its continuation closes both dialogs and offers a customer selection whose confirm
        /// switches to the chosen database.
        /// </summary>
        private void ImportFromExcell(string path)
        {
            var busyContent =
                            new BusyContentViewModel()
                            {
                                Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ImportingData")
                            };
            this.BusyWindowContent = busyContent;
            var model = new AdvancedExcellImporterViewModel(path);
            busyContent.CloseModalWindow();
            ExcellImporter _importer = new ExcellImporter();
            model.OnConfirmRequest = new RelayCommand<object>(y =>
            {

                busyContent =
                            new BusyContentViewModel()
                            {
                                Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ImportingData")
                            };
                this.BusyWindowContent = busyContent;
                _importer.BeginImport(model)
                         .ContinueWith(x =>
                         {
                             busyContent.CloseModalWindow();
                             model.CloseModalWindow();
                             SelectCustomerViewModel customerSelection = new SelectCustomerViewModel();
                             customerSelection.OnConfirmRequest = new RelayCommand<object>(w =>
                             {
                                 //Change database context to selected contextt
                                 if (customerSelection.SelectedCustomer != null)
                                 {
                                     ZalraNiaContext context = ZalraNiaContext.CreateContext(customerSelection.CustomerPath, false);
                                     if (context != null)
                                         ChangeCustomerContext(context);
                                 }
                                 customerSelection.CloseModalWindow();
                             });
                             this.MainModalDialog = customerSelection;
                         });
            });
            this.MainModalDialog = model;
        }

        /// <summary>
        /// Reads the Access database on a task, then shows the customer selection in the
        /// continuation. Confirm opens the chosen customer's database from CustomerPath and
        /// switches to it, as the change customer command does.
        /// </summary>
        private void ImportFromAccess(string path)
        {
            var busyContent =
                            new BusyContentViewModel()
                            {
                                Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ImportingData")
                            };
            this.BusyWindowContent = busyContent;
            var importer = new AccessImporterViewModel(path);
            Task.Factory.StartNew(() =>
            {
                importer.ReadMainDataBase();
                busyContent.CloseModalWindow();
            }).ContinueWith(x =>
            {
                this.BusyWindowContent = null;
                SelectCustomerViewModel customerSelection = new SelectCustomerViewModel();
                customerSelection.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    //Change database context to selected contextt
                    if (customerSelection.SelectedCustomer != null)
                    {
                        ZalraNiaContext context = ZalraNiaContext.CreateContext(customerSelection.CustomerPath, false);
                        if (context != null)
                            ChangeCustomerContext(context);
                    }
                    customerSelection.CloseModalWindow();

                });
                this.MainModalDialog = customerSelection;
            });
        }

        //RelayCommand that controls of creating client file without tests
        private RelayCommand<object> _OnCreateClientFile;
        /// <summary>
        /// Typed as RelayCommand rather than ICommand, and raises PropertyChanged only when a
        /// different instance is assigned.
        /// </summary>
        public RelayCommand<object> OnCreateClientFile
        {
            get
            {
                return _OnCreateClientFile;
            }
            set
            {
                if (_OnCreateClientFile != value)
                {
                    _OnCreateClientFile = value;
                    this.RaisePropertyChanged("OnCreateClientFile");
                }
            }
        }

        //Relaycommand that export data to client file with tests
        private RelayCommand<object> _OnCreateClientFileWithTests;
        public RelayCommand<object> OnCreateClientFileWithTests
        {
            get
            {
                return _OnCreateClientFileWithTests;
            }
            set
            {
                if (_OnCreateClientFileWithTests != value)
                {
                    _OnCreateClientFileWithTests = value;
                    this.RaisePropertyChanged("OnCreateClientFileWithTests");
                }
            }
        }




        /// <summary>
        /// Finds the node to export in this order: the command argument as a Tree, a Tree recovered
        /// from a menu item, the selected child of a children view, then SelectedNode. Without a
        /// node or an open context nothing happens. The export dialog picks the tables; confirm
        /// asks for an .xls path, disables the active modal window, exports on a task and then
        /// opens the file with its associated program.
        /// </summary>
        private RelayCommand<object> ExportNode()
        {
            return new RelayCommand<object>(new Action<object>(x =>
            {
                Tree selectedNode = x as Tree;
                if (selectedNode == null)
                    selectedNode = RetrieveTreeObject.FromMenuItemContent(x);
                if (CurrentNodeContext is NodeChildsViewModel && selectedNode == null)
                    selectedNode = (CurrentNodeContext as NodeChildsViewModel).SelectedChild;
                if (selectedNode == null) selectedNode = this.SelectedNode;

                if (selectedNode != null && _dbContext != null)
                {
                    ExportViewModel modal = new ExportViewModel(_dbContext);
                    modal.OnConfirmRequest = new RelayCommand<object>(y =>
                    {
                        //Ask user about path and filename
                        SaveFileDialog dlg = new SaveFileDialog();
                       dlg.Filter = "XLS (.xls)|*.xls";
                        bool? result = dlg.ShowDialog();
                        try
                        {
                            if ((bool)result)
                            {
                                //find active window and disable it
                                Mouse.OverrideCursor = Cursors.Wait;
                                // SingleOrDefault throws when more than one PATModalWindow is
                                // active and gives null when none is; both cases end in the catch
                                // below, which logs and closes the dialogs.
                                var window = System.Windows.Application.Current.Windows.OfType<PATModalWindow>().SingleOrDefault(w => w.IsActive);
                                window.IsEnabled = false;

                                var busyContent =
                                    new BusyContentViewModel()
                                    {
                                        Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "PleaseWait"),
                                        Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Export")
                                    };
                                this.BusyWindowContent = busyContent;
                                // The exporter is built from the tables chosen in the export
                                // dialog and writes the current customer's data for the resolved
                                // node.
                                PureXLSExporter task = new PureXLSExporter(modal.Tables);
                                task.ExportToExcell(CurrentCustomer, selectedNode, dlg.FileName).ContinueWith(z =>
                                    {
                                        modal.CloseModalWindow();
                                        Process.Start(dlg.FileName);
                                        busyContent.CloseModalWindow();
                                        // The cursor is reset through the modal's dispatcher
                                        // because the continuation runs on a pool thread, while
                                        // Mouse.OverrideCursor belongs to the UI thread.
                                        modal.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            Mouse.OverrideCursor = Cursors.Arrow;
                                        }));
                                    });
                            }
                            else
                            {
                                modal.CloseModalWindow();
                            }

                        }
                        catch (Exception g)
                        {
                            Logger.LogError(g);
                            // Setting OverrideCursor to null returns control of the cursor to each
                            // element instead of forcing the wait cursor.
                            Mouse.OverrideCursor = null;
                            modal.CloseModalWindow();
                            if (BusyWindowContent != null)
                            {
                                BusyWindowContent.CloseModalWindow();
                            }
                        }
                    });
                    modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "SelectDataType");
                    this.MainModalDialog = modal;
                }
            }));
        }

        /// <summary>
        /// Summary report covering the whole current customer; confirm and cancel both just close
        /// the viewer.
        /// </summary>
        private RelayCommand<object> CreateSummaryDocument()
        {
            return new RelayCommand<object>(new Action<object>(x =>
            {
                SummaryReportViewModel modal = new SummaryReportViewModel(CurrentCustomer, _dbContext);
                modal.OnCancelRequest = new RelayCommand<object>(y => {
                    modal.CloseModalWindow();
                });
                modal.OnConfirmRequest = new RelayCommand<object>(y => {

                    modal.CloseModalWindow();
                });
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ReportViewer");
                this.MainModalDialog = modal;
            }));
        }

        /// <summary>
        /// Reports on SelectedNode, or on SelectedElementToPrint while the children view is
        /// showing; the getter and setter of SelectedNode keep the two in step.
        /// </summary>
        private RelayCommand<object> CreateDetailedDocument()
        {
            return new RelayCommand<object>(new Action<object>(x =>
            {
                Tree sn = SelectedNode;
                if (CurrentNodeContext is NodeChildsViewModel)
                    sn = SelectedElementToPrint;
                DetailedReportViewModel modal = new DetailedReportViewModel(CurrentCustomer, sn, _dbContext);
                modal.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ReportViewer");
                this.MainModalDialog = modal;
            }));
        }

        /// <summary>
        /// Uses SelectedElementToPrint, the static copy of SelectedNode, as the report root for the
        /// current customer.
        /// </summary>
        private RelayCommand<object> CreateOverallDocument()
        {
            return new RelayCommand<object>(new Action<object>(x =>
            {
                Tree sn = SelectedElementToPrint;
                if (CurrentNodeContext is NodeChildsViewModel)
                    sn = SelectedElementToPrint;
                GeneralReportViewModel modal = new GeneralReportViewModel(CurrentCustomer, sn, _dbContext);
                modal.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ReportViewer");
                this.MainModalDialog = modal;
            }));
        }

        /// <summary>
        /// In a children or tests view SelectedItemToPrint is refreshed from
        /// SelectedElementToPrint; in any other view it keeps its last value, which starts as an
        /// empty Tree.
        /// </summary>
        private RelayCommand<object> CreatePatDocument()
        {
            return new RelayCommand<object>(new Action<object>(x =>
            {
                if (CurrentNodeContext is NodeChildsViewModel || CurrentNodeContext is NodeTestsViewModel)
                    SelectedItemToPrint = SelectedElementToPrint;
                StandardPatReportViewModel modal = new StandardPatReportViewModel(SelectedItemToPrint, CurrentCustomer);
                modal.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ReportViewer");
                this.MainModalDialog = modal;
            }));
        }

        /// <summary>
        /// Lets the user pick another customer. Confirm opens its database from CustomerPath and
        /// switches to it through ChangeCustomerContext; no selection or a null context leaves the
        /// current customer open.
        /// </summary>
        private RelayCommand<object> ChangeCustomer()
        {
            return new RelayCommand<object>(x =>
            {
                SelectCustomerViewModel modal = new SelectCustomerViewModel();
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ChangeCustomer");
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    //Change database context to selected contextt
                    if (modal.SelectedCustomer != null)
                    {
                        ZalraNiaContext context = ZalraNiaContext.CreateContext(modal.CustomerPath, false);
                        if (context != null)
                            ChangeCustomerContext(context);
                    }
                    modal.CloseModalWindow();
                });
                modal.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                this.MainModalDialog = modal;
            });
        }

        /// <summary>
        /// Makes the given context current, records it as the last customer in settings and selects
        /// its first root node. A null context clears the last database setting instead. Errors are
        /// logged and leave whatever state had been reached.
        /// </summary>
        internal void ChangeCustomerContext(IDatabaseContext Context)
        {
            try
            {
                _dbContext = Context;
                if (_dbContext != null)
                {
                    // Assigning CustomersList only raises notifications; its getter reads the
                    // context again and also sets CurrentCustomer and SelectedNode.
                    CustomersList = _dbContext.GetCustomer();

                    ZalraNiaSettings.SetLastCustomer(_dbContext);
                    // Reading CustomersList[0] on the next line runs the getter, which sets
                    // CurrentCustomer to the context's customer, so the value assigned here is
                    // replaced at once.
                    this.CurrentCustomer = SelectedNode;
                    this.SelectedNode = CustomersList[0];
                    _dbContext.ApplyChanges();
                }
                else
                {
                    ZalraNiaSettings.SetLastDatabase(null);
                }
                HasContext = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// True only when a context is open and a customer is set. The setter ignores its value and
        /// only raises PropertyChanged; CurrentCustomer and CustomersList assign it on each change
        /// so bindings re-read this getter.
        /// </summary>
        public bool HasContext
        {
            get
            {
                if (_dbContext != null && CurrentCustomer != null)
                    return true;
                else
                    return false;
            }
            set
            {
                RaisePropertyChanged("HasContext");
            }
        }

        /// <summary>
        /// Runs when the settings layer reports that the current customer was deleted. The context
        /// is disposed, then the selection, context and customer are cleared, and CustomersList is
        /// raised, whose getter returns null once no context is open.
        /// </summary>
        private void OnCurrentCustomerDeleted(object sender, EventArgs e)
        {
            try
            {
                _dbContext.Dispose();
                SelectedNode = null;
                _dbContext = null;
                this.CurrentCustomer = null;
                CustomersList = new ObservableCollection<Tree>();
                HasContext = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            
        }

        private RelayCommand<object> _onChangeCustomer;
        public ICommand OnChangeCustomer
        {
            get
            {
                return _onChangeCustomer;
            }
            set
            {
                _onChangeCustomer = (RelayCommand<object>)value;
                RaisePropertyChanged("OnChangeCustomer");
            }
        }

        private RelayCommand<object> _onRequestAddNode;
        public ICommand OnRequestAddNode
        {
            get
            {
                return _onRequestAddNode;
            }
            set
            {
                _onRequestAddNode = (RelayCommand<object>)value;
                RaisePropertyChanged("OnRequestAddNode");
            }
        }


        private RelayCommand<object> _onDeleteNodeRequest;
        public ICommand OnDeleteNodeRequest
        {
            get
            {
                return _onDeleteNodeRequest;
            }
            set
            {
                _onDeleteNodeRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnDeleteNodeRequest");
            }
        }

        private RelayCommand<object> _newCustomerRequest;
        public ICommand OnNewCustomerRequest
        {
            get
            {
                return _newCustomerRequest;
            }
            set
            {
                _newCustomerRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnNewCustomerRequest");
            }
        }

        /// <summary>
        /// Reading this has side effects: it sets CurrentCustomer and SelectedNode to the context's
        /// customer, which rebuilds the content view, and then returns GetCustomer. Without a
        /// context, or on an error, it returns null. The private setter discards its value and only
        /// raises notifications, so assigning it asks bindings to read again.
        /// </summary>
        public ObservableCollection<Tree> CustomersList
        {
            get
            {
                if (_dbContext != null)
                {
                    try
                    {
                        this.CurrentCustomer = _dbContext.Customer;
                        this.SelectedNode = this.CurrentCustomer;
                        return _dbContext.GetCustomer();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                        return null;
                    }
                }
                else
                    return null;
            }
            private set
            {
                HasContext = true;
                RaisePropertyChanged("CustomersList");
            }
        }

        private Tree _currentCustomer;
        public Tree CurrentCustomer
        {
            get
            {
                return _currentCustomer;
            }
            set
            {
                _currentCustomer = value;
                HasContext = true;
                this.RaisePropertyChanged("CurrentCustomer");
            }
        }

        /// <summary>
        /// Built from the selected node on each read; no change notification for it is raised in
        /// this class.
        /// </summary>
        public string RootPath
        {
            get
            {
                return StructureHelper.CreateLocalizationPath(SelectedNode);
            }
        }

        private RelayCommand<object> _selectionChanged;
        public ICommand TreeviewSelectedItemChanged
        {
            get
            {
                return _selectionChanged;
            }
            set
            {
                _selectionChanged = (RelayCommand<object>)value;
                RaisePropertyChanged("TreeviewSelectedItemChanged");
            }
        }

        public RelayCommand<object> _requestNodeDetails;
        public ICommand RequestNodeDetails
        {
            get
            {
                return _requestNodeDetails;
            }
            set
            {
                _requestNodeDetails = (RelayCommand<object>)value;
                RaisePropertyChanged("RequestNodeDetails");
            }
        }

        private Tree _selectedNode;

        /// <summary>
        /// Assigning a node stores it, mirrors it into SelectedElementToPrint and then chooses the
        /// content view: a tests view for devices and for user-defined nodes whose template type is
        /// TreeFiledSetForDevice, a children view for any other node. The new view gets the search
        /// and export commands and RootChanged, and if it is an OperationalObservableObject also
        /// the save, cancel and modal events. Assigning null keeps CurrentNodeContext as it was.
        /// </summary>
        public Tree SelectedNode
        {
            get
            {
                // Each read also writes the static print target, keeping SelectedElementToPrint
                // equal to the last selected node.
                SelectedElementToPrint = _selectedNode;
                return _selectedNode;
            }

            set
            {
                _selectedNode = value;
                RaisePropertyChanged("SelectedNode");
                SelectedElementToPrint = _selectedNode;
                if (_selectedNode != null && _selectedNode.Type != TreeType.Customer)
                {
                    IsBusy = true;
                }

                Template tpl = null;
                if (_selectedNode != null)
                {
                    if (_selectedNode.Type == TreeType.UserDefined)
                    {
                        // Only user-defined nodes look up their template, since that template
                        // decides whether they are shown like a device.
                        tpl = ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == _selectedNode.TemplateId).FirstOrDefault();
                    }
                }
                if (_selectedNode != null)
                {
                    if (_selectedNode.Type == TreeType.Device || (tpl != null && tpl.Type == TemplateType.TreeFiledSetForDevice))
                    {
                        NodeTestsViewModel testsViewModel = new NodeTestsViewModel(_selectedNode, _dbContext);
                        testsViewModel.IsCustomer = true;
                        testsViewModel.OnNodeSearch = _onSearchNode;
                        testsViewModel.RootChanged += OnChildNodeBeginSelected;
                        testsViewModel.OnExportNode = OnExportNode;
                        testsViewModel.SelectedTest = selectedTest;
                        this.CurrentNodeContext = testsViewModel;
                    }
                    else
                    {
                        // When leaving a tests view that has a selected test, that test and its
                        // parent are carried into the new children view so the selection is
                        // restored there.
                        Test selectedT = null;
                        Tree selectedC = null;
                        // The old children view is unhooked from the delete request before it is
                        // replaced, so it no longer reaches OnCustomerDeletionRequest.
                        if (CurrentNodeContext is NodeChildsViewModel)
                        {
                            ((NodeChildsViewModel)CurrentNodeContext).RequestDeleteCustomer -= OnCustomerDeletionRequest;
                        }
                        else if(CurrentNodeContext is NodeTestsViewModel && ((NodeTestsViewModel)CurrentNodeContext).SelectedTest != null)
                        {
                            selectedT = ((NodeTestsViewModel)CurrentNodeContext).SelectedTest;
                            selectedC = ((NodeTestsViewModel)CurrentNodeContext).SelectedTest.Parent;
                        }
                        // Built from SelectedElementToPrint, which this setter has already set to
                        // the new node.
                        NodeChildsViewModel tabChilds = new NodeChildsViewModel(SelectedElementToPrint, _dbContext);
                        if (selectedT != null && selectedC != null)
                        {
                            tabChilds.SelectedTest = selectedT;
                            tabChilds.SelectedChild = selectedC;
                        }
                        tabChilds.OnNodeSearch = _onSearchNode;
                        tabChilds.RequestDeleteCustomer += OnCustomerDeletionRequest;
                        tabChilds.RootChanged += OnChildNodeBeginSelected;
                        tabChilds.OnExportNode = OnExportNode;
                        this.CurrentNodeContext = tabChilds;

                    }
                }
                // Save and cancel apply to _dbContext as it is when the event fires, and modal
                // requests go straight to MainModalDialog.
                if (CurrentNodeContext is OperationalObservableObject)
                {
                    ((OperationalObservableObject)CurrentNodeContext).OnCancelChangesEvent += OnCancelChanges;
                    ((OperationalObservableObject)CurrentNodeContext).OnSaveDataEvent += OnSaveData;
                    ((OperationalObservableObject)CurrentNodeContext).RequestModalWindow += OnRequestModalWindow;
                }
                RaisePropertyChanged("SelectedNode");
                if (_selectedNode != null && _selectedNode.Type != TreeType.Customer)
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Deletes the current customer through settings and drops the context reference, then
        /// raises HasContext and HasDatabase so bindings re-read them; the false values assigned
        /// are not stored.
        /// </summary>
        private void OnCustomerDeletionRequest(object sender, TreeEventHandler e)
        {
            ZalraNiaSettings.DeleteCustomer(_dbContext, this.CurrentCustomer);
            _dbContext = null;
            HasContext = false;
            HasDatabase = false;
        }

        /// <summary>
        /// Applies pending changes of whichever customer context is current when the content view
        /// asks to save.
        /// </summary>
        private void OnSaveData(object sender, EventArgs e)
        {
            _dbContext.ApplyChanges();
        }

        /// <summary>
        /// Discards pending changes of the current customer context when the content view cancels.
        /// </summary>
        private void OnCancelChanges(object sender, EventArgs e)
        {
            _dbContext.CancelChanges();
        }

        /// <summary>
        /// Lets content views show their own modal dialogs through the same MainModalDialog
        /// property.
        /// </summary>
        private void OnRequestModalWindow(object sender, ModelViewModelEventArgs e)
        {
            MainModalDialog = e.Content;
        }

        /// <summary>
        /// Runs when a content view drills into a child node. A children view's selected test is
        /// kept in selectedTest so the next tests view built by SelectedNode starts with it
        /// selected.
        /// </summary>
        private void OnChildNodeBeginSelected(object sender, TreeEventHandler e)
        {
            if(sender is NodeChildsViewModel)
            {
                selectedTest = (sender as NodeChildsViewModel).SelectedTest;
            }
            SelectedNode = e.Node;
        }

        /// <summary>
        /// The confirmation text formats the localized NodeDeletion message with a device or other
        /// label and the node's name on its own line, using ShortName when Name is empty. For
        /// example, a device named Drill gives the Device label and the name Drill between two line
        /// breaks. Confirm deletes a customer through OnCustomerDeletionRequest; any other node is
        /// removed, changes are applied and its parent is selected.
        /// </summary>
        private RelayCommand<object> DeleteNode()
        {
            return new RelayCommand<object>(x =>
            {
                ModalViewModel modal = new ModalViewModel();
                modal.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation");

                string isDevice = "";
                if (SelectedNode.Type == TreeType.Device)
                    isDevice = ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Device");
                else isDevice = ZalraNiaSettings.Lang.ReadValue("DeletionInfo", "Other");

                modal.Message = string.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "NodeDeletion"), isDevice, "\n" + (string.IsNullOrEmpty(SelectedNode.Name) ? SelectedNode.ShortName : SelectedNode.Name) + "\n");
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    if (SelectedNode.Type == TreeType.Customer)
                    {
                        this.OnCustomerDeletionRequest(this,new TreeEventHandler() { Node = CurrentCustomer });
                    }
                    else
                    {
                        // The parent is read before Remove so that the selection can move to it
                        // after the node is gone.
                        var parent = SelectedNode.Parent;
                        _dbContext.Remove(SelectedNode);
                        _dbContext.ApplyChanges();
                        SelectedNode = parent;
                    }
                    modal.CloseModalWindow();
                });
                modal.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modal.CloseModalWindow();
                });
                this.MainModalDialog = modal;
            });
        }

        /// <summary>
        /// Delegates to the context's IsIdValid with the node's ShortName; with no context open any
        /// node is accepted.
        /// </summary>
        private bool ValidateNodeValues(Tree Node)
        {
            if (_dbContext != null)
                return _dbContext.IsIdValid(Node.ShortName, Node);
            else
                return true;
        }
        //Add node
        private RelayCommand<object> AddNode()
        {
            // Creates a new Tree whose parent is SelectedNode and edits it in
            // TreeDetailsViewModel. Confirm does nothing until a template is chosen in the dialog.
            return new RelayCommand<object>(x =>
            {
                //Create node with automatically generated values
                Tree node = new Tree();
                node.Parent = SelectedNode;
                TreeDetailsViewModel modalContent = new TreeDetailsViewModel(node, _dbContext);
                modalContent.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "AddNewNode");
                modalContent.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    if (modalContent.SelectedTemplate != null)
                    {
                        Tree _node = modalContent.Node;
                        // The dialog's Id and Name values become ShortName and Name; a missing
                        // value keeps the field as it was.
                        TreeValue _id = _node.Values.Where(v => v.Key == "Id").FirstOrDefault();
                        TreeValue _name = _node.Values.Where(v => v.Key == "Name").FirstOrDefault();
                        //Set node specific values

                        _node.ShortName = _id != null ? _id.Value : _node.ShortName;
                        _node.Name = _name != null ? _name.Value : _node.Name;
                        _node.Type = TreeType.Customer;
                        _node.TemplateId = modalContent.SelectedTemplate.Id;
                        //finds type for created node
                        TreeType type = _node.Type;
                        // The type comes from the template's ObjectType only for a default
                        // template whose ObjectType parses as a TreeType; otherwise the template
                        // name is tried, and if that fails too the node is UserDefined.
                        // Enum.TryParse here is case-sensitive and also accepts numeric strings.
                        // For example, a non-default template named Device gives TreeType.Device,
                        // and a name that is no TreeType member gives UserDefined.
                        if (!modalContent.SelectedTemplate.IsDefault || !Enum.TryParse(modalContent.SelectedTemplate.ObjectType.ToString(), out type))
                        {
                            if (!Enum.TryParse(modalContent.SelectedTemplate.Name, out type))
                            {
                                type = TreeType.UserDefined;
                            }
                        }
                        _node.Type = type;
                        modalContent.HasError = false;
                        // An invalid Id only sets HasError and keeps the dialog open so the user
                        // can correct it.
                        if (!ValidateNodeValues(_node))
                        {
                            modalContent.HasError = true;
                        }
                        else
                        {
                            // The node joins the tree only after validation, so a rejected node
                            // leaves SelectedNode.Childs unchanged; selecting it at the end shows
                            // its content view.
                            this.SelectedNode.Childs.Add(_node);
                            _node.Parent = this.SelectedNode;
                            if (modalContent.ContatcPerson != null)
                            {
                                _node.ContactPersonId = modalContent.ContatcPerson.Id;
                            }
                            _dbContext.ApplyChanges();
                            modalContent.CloseModalWindow();
                            this.SelectedNode = _node; //ukazuje na nowo dodany węzeł w drzewie
                        }
                    }
                });
                modalContent.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    // Cancel reverts every pending change in the customer context, not only those
                    // made in this dialog.
                    _dbContext.CancelChanges();
                    modalContent.CloseModalWindow();
                });
                this.MainModalDialog = modalContent;
            });
        }

        //Show node details
        private RelayCommand<object> NodeDetails()
        {
            // Edits SelectedNode in place with the same Id and Name mapping as adding a node, plus
            // SequenceId. Type resolution starts from Unknown rather than the node's current type.
            // An invalid Id keeps the dialog open with HasError set.
            return new RelayCommand<object>(x =>
            {
                TreeDetailsViewModel modalContent = new TreeDetailsViewModel(this.SelectedNode, _dbContext);
                modalContent.Caption = string.Format(ZalraNiaSettings.Lang.ReadValue("Dialogs", "Details"), this.SelectedNode.Name);
                modalContent.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    Tree _node = modalContent.Node;
                    TreeValue _id = _node.Values.Where(v => v.Key == "Id").FirstOrDefault();
                    TreeValue _name = _node.Values.Where(v => v.Key == "Name").FirstOrDefault();
                    TreeValue _seq = _node.Values.Where(v => v.Key == "SequenceId").FirstOrDefault();

                    _node.ShortName = _id != null ? _id.Value : _node.ShortName;
                    _node.Name = _name != null ? _name.Value : _node.Name;
                    _node.SequenceId = _seq != null ? _seq.Value : _node.SequenceId;

                    TreeType type = TreeType.Unknown;
                    if (!modalContent.SelectedTemplate.IsDefault || !Enum.TryParse(modalContent.SelectedTemplate.ObjectType.ToString(), out type))
                    {
                        if (!Enum.TryParse(modalContent.SelectedTemplate.Name, out type))
                        {
                            type = TreeType.UserDefined;
                        }
                    }

                    _node.Type = type;
                    _node.TemplateId = modalContent.SelectedTemplate.Id;
                    if (modalContent.ContatcPerson != null)
                    {
                        _node.ContactPersonId = modalContent.ContatcPerson.Id;
                    }
                    modalContent.HasError = false;
                    if (!ValidateNodeValues(_node))
                    {
                        modalContent.HasError = true;
                    }
                    else
                    {
                        _dbContext.ApplyChanges();
                        // Assigning the same node again rebuilds the content view, so a changed
                        // type or template takes effect at once.
                        SelectedNode = _node;
                        modalContent.CloseModalWindow();
                    }
                });
                modalContent.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    _dbContext.CancelChanges();
                    modalContent.CloseModalWindow();
                });
                this.MainModalDialog = modalContent;
            });
        }

        //Show dialog for creating new customer
        private RelayCommand<object> NewCustomer()
        {
            // The default short name is the word Customer plus the current customer count, so with
            // three customers it is Customer3. Id and Name values are seeded so the dialog can
            // edit them. Confirm creates a new customer database through CreateCustomer, makes it
            // the current context and raises CustomersList so the new customer becomes selected.
            return new RelayCommand<object>((x) =>
            {
                //Create new customer node based on standard template
                Tree node = new Tree { Type = TreeType.Customer };
                node.ShortName = (TreeType.Customer).ToString() + ZalraNiaSettings.GetCurrentCustomerCount().ToString();
                node.Values.Add(new TreeValue { Key = "Id", Value = node.ShortName, Parent = node });
                node.Values.Add(new TreeValue { Key = "Name", Value = string.Empty, Parent = node });
                TreeDetailsViewModel modalContent = new TreeDetailsViewModel(node, _dbContext);
                modalContent.Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "CreateCustomer");
                modalContent.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    //Initialize created values
                    Tree _node = modalContent.Node;
                    TreeValue _id = _node.Values.Where(v => v.Key == "Id").FirstOrDefault();
                    TreeValue _name = _node.Values.Where(v => v.Key == "Name").FirstOrDefault();

                    _node.ShortName = _id != null ? _id.Value : _node.ShortName;
                    _node.Name = _name != null ? _name.Value : _node.Name;
                    _node.Type = TreeType.Customer;
                    _node.TemplateId = modalContent.SelectedTemplate.Id;
                    if (modalContent.ContatcPerson != null)
                    {
                        _node.ContactPersonId = modalContent.ContatcPerson.Id;
                    }
                    //Create new database that represents empty customer
                    _dbContext = ZalraNiaSettings.CreateCustomer(_node, true);

                    // Assigning only raises notifications; the getter then sets CurrentCustomer
                    // and SelectedNode to the new customer.
                    CustomersList = _dbContext.GetCustomer();
                    
                    modalContent.CloseModalWindow();
                });
                modalContent.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    modalContent.CloseModalWindow();
                });
                this.MainModalDialog = modalContent;
            });
        }

        //Show meter manager
        private RelayCommand<object> MeterViewer()
        {
            // Meter settings are kept in the settings context; confirm saves, cancel reverts every
            // pending settings change.
            return new RelayCommand<object>(x =>
            {
                MeterManagmentViewModel modal = new MeterManagmentViewModel();
                modal.OnConfirmRequest = new RelayCommand<object>(y =>
                {
                    ZalraNiaSettings.SettingsContext.SaveChanges();
                    modal.CloseModalWindow();
                });
                modal.OnCancelRequest = new RelayCommand<object>(y =>
                {
                    ZalraNiaSettings.SettingsContext.CancelChanges();
                    modal.CloseModalWindow();
                });
                this.MainModalDialog = modal;
            });
        }

        private RelayCommand<object> _onTemplateEditorRequest;
        public ICommand OnTemplateEditorRequest
        {
            get
            {
                return _onTemplateEditorRequest;
            }
            set
            {
                _onTemplateEditorRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnTemplateEditorRequest");
            }
        }

        private RelayCommand<object> _onKeyboardRequest;
        public ICommand OnKeyboardRequest
        {
            get
            {
                return _onKeyboardRequest;
            }
            set
            {
                _onKeyboardRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnKeyboardRequest");
            }
        }

        /// <summary>
        /// Opens 001's procedure editor (the tester configuration) as a modal form.
        /// </summary>
        public ICommand OnTesterConfigRequest { get; } = new RelayCommand<object>(x => new PATConfigurator.MainForm().ShowDialog());

        /// <summary>
        /// If options has changed update UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOptionsChanged(object sender, EventArgs e)
        {
            // Copies Options.ShowTree into ShowNavigationTree, mainly to raise its notification,
            // since that getter reads the stored application setting.
            this.ShowNavigationTree = Options.ShowTree;
        }

        private RelayCommand<object> _onScheduleRequest;
        public ICommand OnScheduleRequest
        {
            get
            {
                return _onScheduleRequest;
            }
            set
            {
                _onScheduleRequest = (RelayCommand<object>)value;
                RaisePropertyChanged("OnScheduleRequest");
            }
        }

        private RelayCommand<object> _onImportNode;
        public ICommand OnImportFile
        {
            get
            {
                return _onImportNode;
            }
            set
            {
                _onImportNode = (RelayCommand<object>)value;
                RaisePropertyChanged("OnImportFile");
            }
        }

        private RelayCommand<object> _onExportNode;
        public ICommand OnExportNode
        {
            get
            {
                return _onExportNode;
            }
            set
            {
                _onExportNode = (RelayCommand<object>)value;
                RaisePropertyChanged("OnExportNode");
            }
        }

        private RelayCommand<object> _onSummaryReportPrint;
        public ICommand OnSummaryReportPrint
        {
            get
            {
                return _onSummaryReportPrint;
            }
            set
            {
                _onSummaryReportPrint = (RelayCommand<object>)value;
                RaisePropertyChanged("OnSummaryReportPrint");
            }
        }

        private RelayCommand<object> _onDetailedReportPrint;
        public ICommand OnDetailedReportPrint
        {
            get
            {
                return _onDetailedReportPrint;
            }
            set
            {
                _onDetailedReportPrint = (RelayCommand<object>)value;
                RaisePropertyChanged("OnDetailedReportPrint");
            }
        }

        private RelayCommand<object> _onOverallReportPrint;
        public ICommand OnOverallReportPrint
        {
            get
            {
                return _onOverallReportPrint;
            }
            set
            {
                _onOverallReportPrint = (RelayCommand<object>)value;
                RaisePropertyChanged("OnOverallReportPrint");
            }
        }

        private RelayCommand<object> _onStandardPatDocumentPrint;

        public ICommand OnStandardPatDocumentPrint
        {
            get
            {
                return _onStandardPatDocumentPrint;
            }
            set
            {
                _onStandardPatDocumentPrint = (RelayCommand<object>)value;
                RaisePropertyChanged("OnStandardPatDocumentPrint");
            }
        }
        private bool _showNavigationTree;

        /// <summary>
        /// The getter returns Settings.Default.ShowNavigatonTree and overwrites the field with it,
        /// so a value set through the setter lasts only until the next read; the setter's effect is
        /// its change notification.
        /// </summary>
        public bool ShowNavigationTree
        {
            get
            {
                _showNavigationTree = Settings.Default.ShowNavigatonTree;
                return _showNavigationTree;
            }
            set
            {
                _showNavigationTree = value;
                RaisePropertyChanged("ShowNavigationTree");
            }
        }

        /// <summary>
        /// Test carried from a children view into the next tests view; written by
        /// OnChildNodeBeginSelected and read in the SelectedNode setter.
        /// </summary>
        private Test selectedTest;

        /// <summary>
        /// Reopens a customer context through GetContext and selects its customer. SelectedNode is
        /// cleared first; when no context is returned, CurrentNodeContext and CurrentCustomer keep
        /// their earlier values.
        /// </summary>
        public void RefreshDataSource()
        {
            SelectedNode = null;
            _dbContext = ZalraNiaSettings.GetContext();
            if (_dbContext != null)
            {                
                CustomersList = _dbContext.GetCustomer();
                CurrentCustomer = _dbContext.Customer;
                SelectedNode = _dbContext.Customer;
            }
        }

        private AboutViewModel _aboutViewModel;
        public AboutViewModel AboutViewModel
        {
            get
            {
                return _aboutViewModel;
            }
            set
            {
                _aboutViewModel = value;
                RaisePropertyChanged("AboutViewModel");
            }
        }

        /// <summary>
        /// Replaces the about view model with a new instance on each call, and the setter raises
        /// AboutViewModel so bindings pick up the new object.
        /// </summary>
        public void RefreshAboutViewModel()
        {
            AboutViewModel = new AboutViewModel();
        }
    }
}
