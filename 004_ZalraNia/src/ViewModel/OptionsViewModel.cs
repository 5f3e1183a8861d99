/*
 * Backs an options form in which most bound properties write straight into Settings.Default as
 * they change. The save command then persists Settings.Default, raises OptionsChanged and writes
 * four report indexes and a numbering flag back to rows of a settings database. The constructor
 * first loads those database values through SetIndexesToRaport, then builds the commands and fills
 * the backing fields from Settings.Default, falling back to localized texts for empty report
 * labels. The restore command resets the labels, flags, mail fields and logo, saves, and raises
 * OptionsChanged, but leaves the database rows untouched. Localized label properties read
 * ZalraNiaSettings.Lang on every get.
 */
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Properties;
using ZalraNia.View;
using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel
{
    public class OptionsViewModel : ObservableObject
    {        
        #region Commands
        /// <summary>
        /// Opens the data folder; it is built in the constructor and exposed only through a getter,
        /// unlike the other commands, which also have setters.
        /// </summary>
        RelayCommand<object> _onSettingsDirectoryRequested;
        public RelayCommand<object> OnSettingsDirectoryRequested {get{return _onSettingsDirectoryRequested;}}
        #endregion

        #region Fields      
        /// <summary>
        /// Null or empty means no custom logo, in which case the LogoUrl getter supplies the
        /// built-in pack image instead.
        /// </summary>
        string _logoUrl;
        RelayCommand<object> _onChangeLogo;
        RelayCommand<object> _onRemoveLogo;
        RelayCommand<object> _onResendMail;
        RelayCommand<object> _onSaveSettings;
        RelayCommand<object> _onCancelSettings;
        string _overallReportValue;
        /// <summary>
        /// The four report index fields and isNumerationEnabled mirror rows of the settings
        /// database rather than Settings.Default; they stay null or false when a row is missing.
        /// </summary>
        string overallReportIndex;
        string _detailedReportValue;
        string detailedReportIndex;
        string _summaryReportValue;
        string summaryReportIndex;
        string _patReportValue;
        bool isNumerationEnabled;
        string patReportIndex;

        bool _showTree;
        bool _printLogo;

        string _emailHost;
        string _emailPort;
        string _emailLogin;
        string _emailPassword;

        /// <summary>
        /// Raised right after Settings.Default.Save by both the save and the restore command, so
        /// subscribers see the persisted settings.
        /// </summary>
        public event EventHandler OptionsChanged;
        #endregion

        #region Constructor
        public OptionsViewModel()
        {
            // Runs before the fields below are filled; it only touches the index and numbering
            // properties, and any database failure is logged there rather than stopping
            // construction.
            SetIndexesToRaport();

            _onSettingsDirectoryRequested = new RelayCommand<object>((x) =>
            {
                // Hands the folder path from GetDataLocalizationPath to the shell, which opens it
                // in the file browser.
                System.Diagnostics.Process.Start(ZalraNiaSettings.GetDataLocalizationPath());
            });

            #region Change logo command
            _onChangeLogo = new RelayCommand<object>((x) =>
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Images (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
                var result = dialog.ShowDialog();
                // ShowDialog returns a nullable bool; only an explicit true (a file was chosen)
                // proceeds, so closing or cancelling the dialog leaves the logo unchanged.
                if (result.HasValue && result.Value)
                {
                    // The path returned by StoreFile, not the file name picked in the dialog, is
                    // what gets saved and shown.
                    var path = ZalraNiaSettings.StoreFile(dialog.FileName);
                    Settings.Default.LogoPath = path;
                    LogoUrl = path;
                }
            });
            #endregion

            #region Remove logo command
            _onRemoveLogo = new RelayCommand<object>((x) =>
            {
                // Shows the built-in image at once and clears the stored path, so the next
                // constructor leaves _logoUrl unset and the getter returns the same default.
                LogoUrl = @"pack://application:,,,/View/Images/logo.png";
                Settings.Default.LogoPath = string.Empty;
            });
            #endregion

            #region SettingsInitializer
            // These fields are assigned directly instead of through the setters, so loading writes
            // nothing back to Settings.Default, raises no change notifications and never shows the
            // Gmail warning.
            var logoUrl = Settings.Default.LogoPath;
            if (!string.IsNullOrEmpty(logoUrl))
                _logoUrl = logoUrl;
            _showTree = Settings.Default.ShowNavigatonTree;
            _printLogo = Settings.Default.PrintLogo;

                _overallReportValue = Settings.Default.OverallReportValue;
            // An empty stored label falls back to the localized MainForm text, e.g. an empty
            // OverallReportValue is replaced by the Lang value for OverallReport; the fallback is
            // not written back to Settings.Default here.
            if (string.IsNullOrEmpty(_overallReportValue))
                _overallReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "OverallReport");           

                _patReportValue = Settings.Default.PatReportValue;
            if (string.IsNullOrEmpty(_patReportValue))
                _patReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "PatReportButton");

                _summaryReportValue = Settings.Default.SummaryReportValue;
            if (string.IsNullOrEmpty(_summaryReportValue))
                _summaryReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "SummaryReport");           

                _detailedReportValue = Settings.Default.DetailedReportValue;
            if (string.IsNullOrEmpty(_detailedReportValue))
                _detailedReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "DetailedReportButton");

            // MailerPort is an int setting; after a restore it holds -1, which shows here as the
            // text "-1".
            _emailPort = Settings.Default.MailerPort.ToString();
            _emailHost = Settings.Default.MailerHost;
            _emailLogin = Settings.Default.MailerUserName;
            // MailerUserPassword holds the Encode result the EmailPassword setter wrote; it is
            // decoded here so the form shows what the user typed.
            _emailPassword = PatTools.Decode(Settings.Default.MailerUserPassword);
            #endregion

            #region Resend mail command
            _onResendMail = new RelayCommand<object>((x) =>
            {
                // Clearing the notification date is the only work done; no property of this view
                // model changes and Settings.Default is not saved here.
                ZalraNiaSettings.ClearNotificationDate();
            });
            #endregion

            #region OnSaveSettings command
            _onSaveSettings = new RelayCommand<object>((x) =>
            {
                // The setters have already written every change into Settings.Default, so this
                // call only persists them; OptionsChanged subscribers then run before the database
                // indexes are written, so they still read the old index rows.
                Settings.Default.Save();
                if (OptionsChanged != null)
                    OptionsChanged(this, EventArgs.Empty);
                // Failures inside are logged and swallowed, so the command completes even when the
                // index rows could not be written.
                SaveIndexesToDB();
            });
            #endregion

            #region OnCancelSettings command
            _onCancelSettings = new RelayCommand<object>((x) =>
            {
                // Going through the properties rewrites the matching Settings.Default entries and
                // notifies the view; the report labels return to their localized MainForm texts
                // and both flags to true.
                OverallReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "OverallReport");
                PatReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "PatReportButton");
                SummaryReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "SummaryReport");
                DetailedReportValue = ZalraNiaSettings.Lang.ReadValue("MainForm", "DetailedReportButton");

                PrintLogo = true;
                ShowTree = true;

                Settings.Default.DetailedReportValue = DetailedReportValue;
                Settings.Default.SummaryReportValue = SummaryReportValue;
                Settings.Default.PatReportValue = PatReportValue;
                Settings.Default.OverallReportValue = OverallReportValue;
                Settings.Default.PrintLogo = PrintLogo;
                Settings.Default.ShowNavigatonTree = ShowTree;
                // The mail fields and LogoPath are reset in Settings.Default, and EmailHost,
                // EmailPort, EmailLogin and EmailPassword are refreshed to match. RetestOffset,
                // the send-to flags and the database indexes are not reset.
                Settings.Default.LogoPath = string.Empty;
                Settings.Default.MailerPort = -1;
                Settings.Default.MailerHost = string.Empty;
                Settings.Default.MailerUserName = string.Empty;
                Settings.Default.MailerUserPassword = string.Empty;
                // The mail fields are set through their backing fields rather than the setters,
                // which keeps the Gmail check and the EmailPort parse out of the reset; _emailPort
                // becomes "-1".
                _emailHost = Settings.Default.MailerHost;
                _emailPort = Settings.Default.MailerPort.ToString();
                _emailLogin = Settings.Default.MailerUserName;
                _emailPassword = Settings.Default.MailerUserPassword;
                RaisePropertyChanged("EmailHost");
                RaisePropertyChanged("EmailPort");
                RaisePropertyChanged("EmailLogin");
                RaisePropertyChanged("EmailPassword");
                // An empty value makes the LogoUrl getter fall back to the built-in pack image,
                // matching the cleared LogoPath.
                LogoUrl = string.Empty;

                Settings.Default.Save();
                if (OptionsChanged != null)
                    OptionsChanged(this, EventArgs.Empty);
            });
            #endregion
        }

        /// <summary>
        /// Loads the numbering flag and four report indexes with one lookup per key; a missing row
        /// leaves its property as it was, and assignments go through the properties so bindings are
        /// notified.
        /// </summary>
        public void SetIndexesToRaport() 
        {
            try
            {
                var context = SettingsDBContext.GetSettingsContext();

                /// 1. Znalezienie i ustawianie flagi czy numeracja jest włączona                
                Setting setting = context.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault();
                if (setting != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any case and gives false for
                    // null; any other text throws FormatException, which jumps to the catch and
                    // skips every index lookup below.
                    IsNumerationEnabled = Convert.ToBoolean(setting.Value);
                }
                /// 2. Ustawianie indeksu raportu - 
                /// DetailedReport
                setting = context.Settings.Where(x => x.Key == "RaportDetailedIndex").FirstOrDefault();
                if (setting != null)
                {
                    DetailedReportIndex = setting.Value;
                }
                /// PATReport
                setting = context.Settings.Where(x => x.Key == "RaportPatIndex").FirstOrDefault();
                if (setting != null)
                {
                    PatReportIndex = setting.Value;
                }
                /// OverallReport
                setting = context.Settings.Where(x => x.Key == "RaportOverallIndex").FirstOrDefault();
                if (setting != null)
                {
                    OverallReportIndex = setting.Value;
                }
                /// SummaryReport
                setting = context.Settings.Where(x => x.Key == "RaportSummaryIndex").FirstOrDefault();
                if (setting != null)
                {
                    SummaryReportIndex = setting.Value;
                }               
            }
            catch (Exception exc)
            {
                // Any failure, including one from GetSettingsContext, is logged, and the
                // properties keep whatever was loaded before it.
                Logger.LogError(exc);
            }
        }
        /// <summary>
        /// Writes the in-memory indexes and flag back to their existing rows and commits them with
        /// one SaveChanges; rows absent from the database are not created, so a key missing there
        /// never gets stored.
        /// </summary>
        private void SaveIndexesToDB()
        {
            try
            {
                var context = SettingsDBContext.GetSettingsContext();

                /// 2. Ustawianie indeksu raportu - 
                /// DetailedReport
                Setting setting = context.Settings.Where(x => x.Key == "RaportDetailedIndex").FirstOrDefault(); ;
                if (setting != null)
                {
                    setting.Value = DetailedReportIndex;
                }
                /// PATReport
                setting = context.Settings.Where(x => x.Key == "RaportPatIndex").FirstOrDefault();
                if (setting != null)
                {
                    setting.Value = PatReportIndex;
                }
                /// OverallReport
                setting = context.Settings.Where(x => x.Key == "RaportOverallIndex").FirstOrDefault();
                if (setting != null)
                {
                    setting.Value = OverallReportIndex;
                }
                /// SummaryReport
                setting = context.Settings.Where(x => x.Key == "RaportSummaryIndex").FirstOrDefault();
                if (setting != null)
                {
                    setting.Value = SummaryReportIndex;
                }
                /// 3. Znalezienie i ustawianie flagi czy numeracja jest włączona
                setting = context.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault();
                if (setting != null)
                {
                    // bool.ToString gives "True" or "False", the text Convert.ToBoolean reads back
                    // in SetIndexesToRaport.
                    setting.Value = IsNumerationEnabled.ToString();
                }
                // Reached only after all five lookups succeed; an exception in any of them skips
                // it, so nothing is committed by this call.
                context.SaveChanges();
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
            }
        }
        #endregion

        #region WindowWarningGmail
        /// <summary>
        /// Shows a modal warning whose confirm and cancel commands both just close the window, so
        /// the choice has no effect on the caller.
        /// </summary>
        void ShowWarningAboutGmail()
        {
            var windowWarning = new WarningGoogleMailWindow();
            var model = new WarningGoogleMailViewModel();

            model.Message = ZalraNiaSettings.Lang.ReadValue("WarningGoogleMail", "Information");
            model.Title = ZalraNiaSettings.Lang.ReadValue("WarningGoogleMail", "Warning");

            model.OnConfirmRequest = new RelayCommand<object>((y) =>
            {
                windowWarning.Close();
            });
            model.OnCancelRequest = new RelayCommand<object>((y) =>
            {
                windowWarning.Close();
            });

            windowWarning.DataContext = model;
            windowWarning.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // ShowDialog blocks until the window closes, so the EmailHost setter stores the host
            // only afterwards.
            windowWarning.ShowDialog();
        }
        #endregion

        #region OnWindowShown
        private void GetRaportIndexes()
        {
        }

        #endregion

        #region Properties

        #region Appearance properties

        /// <summary>
        /// Never returns null or empty: an unset _logoUrl yields the built-in pack URI, which is
        /// how both the remove and restore commands show the default image.
        /// </summary>
        public string LogoUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(_logoUrl))
                    return _logoUrl;
                return @"pack://application:,,,/View/Images/logo.png";
            }
            set
            {
                _logoUrl = value;
                RaisePropertyChanged("LogoUrl");
            }
        }

        /// <summary>
        /// The command setters cast to RelayCommand&lt;object&gt;, so assigning any other ICommand
        /// type throws InvalidCastException.
        /// </summary>
        public ICommand OnChangeLogo
        {
            get
            {
                return _onChangeLogo;
            }
            set
            {
                _onChangeLogo = (RelayCommand<object>)value;
                RaisePropertyChanged("OnChangeLogo");
            }
        }

        public ICommand OnRemoveLogo
        {
            get
            {
                return _onRemoveLogo;
            }
            set
            {
                _onRemoveLogo = (RelayCommand<object>)value;
                RaisePropertyChanged("OnRemoveLogo");
            }
        }

        public ICommand OnResendMail
        {
            get
            {
                return _onResendMail;
            }
            set
            {
                _onResendMail = (RelayCommand<object>)value;
                RaisePropertyChanged("OnResendMail");
            }
        }

        public ICommand OnSaveSettings
        {
            get
            {
                return _onSaveSettings;
            }
            set
            {
                _onSaveSettings = (RelayCommand<object>)value;
                RaisePropertyChanged("OnSaveSettings");
            }
        }

        /// <summary>
        /// Despite the restore name, this exposes _onCancelSettings, the reset command built in the
        /// constructor.
        /// </summary>
        public ICommand OnRestoreSettings
        {
            get
            {
                return _onCancelSettings;
            }
            set
            {
                _onCancelSettings = (RelayCommand<object>)value;
                RaisePropertyChanged("OnRestoreSettings");
            }
        }

        /// <summary>
        /// Each label setter writes through to Settings.Default at once; the value reaches disk
        /// only when Save runs from the save or restore command.
        /// </summary>
        public string OverallReportValue
        {
            get
            {
                return _overallReportValue;
            }
            set
            {
                _overallReportValue = value;
                Settings.Default.OverallReportValue = _overallReportValue;
                RaisePropertyChanged("OverallReportValue");
            }
        }

        public string DetailedReportValue
        {
            get
            {
                return _detailedReportValue;
            }
            set
            {
                _detailedReportValue = value;
                Settings.Default.DetailedReportValue = _detailedReportValue;
                RaisePropertyChanged("DetailedReportValue");
            }
        }

        public string SummaryReportValue
        {
            get
            {
                return _summaryReportValue;
            }
            set
            {
                _summaryReportValue = value;
                Settings.Default.SummaryReportValue = _summaryReportValue;
                RaisePropertyChanged("SummaryReportValue");
            }
        }

        public string PatReportValue
        {
            get
            {
                return _patReportValue;
            }
            set
            {
                _patReportValue = value;
                Settings.Default.PatReportValue = _patReportValue;
                RaisePropertyChanged("PatReportValue");
            }
        }      

        /// <summary>
        /// Stored under ShowNavigatonTree in Settings.Default; like the other setters it writes
        /// immediately but persists only on Save.
        /// </summary>
        public bool ShowTree
        {
            get
            {
                return _showTree;
            }
            set
            {
                _showTree = value;
                Settings.Default.ShowNavigatonTree = value;
                RaisePropertyChanged("ShowTree");
            }
        }

        public bool PrintLogo
        {
            get
            {
                return _printLogo;
            }
            set
            {
                _printLogo = value;
                Settings.Default.PrintLogo = value;
                RaisePropertyChanged("PrintLogo");
            }
        }
      
        /// <summary>
        /// No backing field: get and set go straight to Settings.Default, so a change made
        /// elsewhere shows on the next read.
        /// </summary>
        public int RetestOffset
        {
            get
            {
                return Settings.Default.RetestOffset;
            }
            set
            {
                Settings.Default.RetestOffset = value;                
                RaisePropertyChanged("RetestOffset");
            }
        }
               
        #endregion

        #region EmailSetting properties

        public string EmailHost
        {
            get
            {
                return _emailHost;
            }
            set
            {
                // The check is case-insensitive and matches anywhere in the text, e.g.
                // "smtp.Gmail.com"; the modal warning is shown and the host is stored anyway. The
                // value must be non-null, since ToLower is called on it.
                if (value.ToLower().Contains("gmail"))
                {
                    ShowWarningAboutGmail();
                }
                _emailHost = value;
                Settings.Default.MailerHost = value;
                RaisePropertyChanged("EmailHost");
            }
        }

        public string EmailPort
        {
            get
            {
                return _emailPort;
            }
            set
            {
                // Text that is not a whole int is dropped, leaving the field, the setting and the
                // view unchanged; e.g. "587" stores 587, while "58x" is ignored.
                int port = -1;
                if(int.TryParse(value, out port))
                {
                    _emailPort = value;
                    Settings.Default.MailerPort = port;
                    RaisePropertyChanged("EmailPort");
                }
            }
        }

        public string EmailLogin
        {
            get
            {
                return _emailLogin;
            }
            set
            {
                _emailLogin = value;
                Settings.Default.MailerUserName = value;
                RaisePropertyChanged("EmailLogin");
            }
        }

        public string EmailPassword
        {
            get
            {
                return _emailPassword;
            }
            set
            {
                _emailPassword = value;
                // Only the encoded text reaches Settings.Default, while _emailPassword keeps the
                // plain value bound to the form.
                Settings.Default.MailerUserPassword = PatTools.Encode(value);
                RaisePropertyChanged("EmailPassword");
            }
        }
        #endregion

        #region Shedule options
        /// <summary>
        /// The three send-to flags have no backing fields and read Settings.Default on every get.
        /// </summary>
        public bool SendToUser
        {
            get
            {
                return Settings.Default.SendToUser;
            }
            set
            {
                Settings.Default.SendToUser = value;
                RaisePropertyChanged("SendToUser");
            }
        }

        public bool SendToContactPerson
        {
            get
            {
                return Settings.Default.SendNotyficationToContactPerson;
            }
            set
            {
                Settings.Default.SendNotyficationToContactPerson = value;
                RaisePropertyChanged("SendToContactPerson");
            }
        }

        public bool SendToCustomer
        {
            get
            {
                return Settings.Default.SendToCustomer;
            }
            set
            {
                Settings.Default.SendToCustomer = value;
                RaisePropertyChanged("SendToCustomer");
            }
        }
        #endregion

        #region GUI texts
        /// <summary>
        /// Each label is looked up in ZalraNiaSettings.Lang on every get from the OptionsGrid
        /// section, so no text is cached; SaveToolTip alone uses the ToolTips section.
        /// </summary>
        public string LabelTabItem1
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "LabelTabItem1");
            }
        }
        public string LabelTabItem2
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "LabelTabItem2");
            }
        }
        public string LabelTabItem3
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "LabelTabItem3");
            }
        }
        public string SettingsDirectoryToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "SettingsDirectoryToolTip");
            }
        }        
        public string ReSendMailToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "ReSendMailToolTip");
            }
        }
        public string RestoreDefaultSettings
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "RestoreDefaultSettings");
            }
        }
        public string EmailServerTooltip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "EmailServerTooltip");
            }
        }
        public string EmailLoginTooltip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "EmailLoginTooltip");
            }
        }
        public string EmailPasswordTooltip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "EmailPasswordTooltip");
            }
        }
        public string EmailPortTooltip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "EmailPortTooltip");
            }
        }
        public string ChangeLogoTooltip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "ChangeLogoTooltip");
            }
        }
        public string RestoreLogoToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "RestoreLogoToolTip");
            }
        }
        public string SaveToolTip
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ToolTips", "SaveToolTip");
            }
        }
    
        #endregion

        /// <summary>
        /// The index properties only hold values in memory; SetIndexesToRaport fills them, and
        /// SaveIndexesToDB, run by the save command, writes them back.
        /// </summary>
        public string DetailedReportIndex
        {
            get
            {
                return detailedReportIndex;
            }

            set
            {
                detailedReportIndex = value;
                RaisePropertyChanged("DetailedReportIndex");
            }
        }

        public string PatReportIndex
        {
            get
            {
                return patReportIndex;
            }

            set
            {
                patReportIndex = value;
                RaisePropertyChanged("PatReportIndex");
            }
        }

        public string SummaryReportIndex
        {
            get
            {
                return summaryReportIndex;
            }

            set
            {
                summaryReportIndex = value;
                RaisePropertyChanged("SummaryReportIndex");
            }
        }

        public string OverallReportIndex
        {
            get
            {
                return overallReportIndex;
            }

            set
            {
                overallReportIndex = value;
                RaisePropertyChanged("OverallReportIndex");
            }
        }

        /// <summary>
        /// Loaded from and saved to the IsNumerationEnabled row, whose value is kept as "True" or
        /// "False" text.
        /// </summary>
        public bool IsNumerationEnabled
        {
            get
            {
                return isNumerationEnabled;
            }

            set
            {
                isNumerationEnabled = value;
                RaisePropertyChanged("IsNumerationEnabled");
            }
        }



        #endregion
    }
}
