/*
 * Tracks the state of an application update for display and starts the install. Progress arriving
 * through Value marks the update as running. A non-empty DownloadedFilePath sets HasFile, which
 * pops a notification. Msg is recomputed from those two flags, and BeginUpdate launches the
 * downloaded file and shuts the application down.
 */
using ZalraNia.Model.SettingsProvider;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace ZalraNia.ViewModel
{
    public class UpdateViewModel : ObservableObject
    {
        private NotyficationViewModel _notyficationHandler;

        public UpdateViewModel(NotyficationViewModel notyficationHandler)
        {
            _notyficationHandler = notyficationHandler;

            // Runs only when a file is marked and still exists on disk. The application then exits
            // with code 997 right after starting the file.
            _beginUpdate = new RelayCommand<object>((x) =>
            {
                if (HasFile && File.Exists(_downloadedFilePath))
                {
                    Process.Start(_downloadedFilePath);
                    Application.Current.Shutdown(997);
                }

            });
        }



        private string _msg;
        /// <summary>
        /// Always derived on read. In progress without a file gives UpdateInProgress, in progress
        /// with a file gives ReadyForUpdate, and anything else gives NoUpdate, so a file with no
        /// progress ever reported still shows NoUpdate. A value given to the setter is replaced on
        /// the next read.
        /// </summary>
        public string Msg
        {
            get
            {
                if (IsUpdateInProgress && !HasFile)
                {
                    _msg = ZalraNiaSettings.Lang.ReadValue("Dialogs", "UpdateInProgress");
                }
                else if (IsUpdateInProgress && HasFile)
                {
                    _msg = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ReadyForUpdate");
                }
                else
                {
                    _msg = ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoUpdate");
                }

                return _msg;
            }

            set { _msg = value; RaisePropertyChanged("Msg"); }
        }

        private bool _isUpdateInProgress;

        public bool IsUpdateInProgress
        {
            get { return _isUpdateInProgress; }
            set { _isUpdateInProgress = value; RaisePropertyChanged("IsUpdateInProgress"); RaisePropertyChanged("Msg"); }
        }

        private double _value;

        /// <summary>
        /// Only a positive value sets IsUpdateInProgress; zero or a negative value never clears it.
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                if (value > 0)
                {
                    this.IsUpdateInProgress = true;
                }

                RaisePropertyChanged("Value");

            }
        }

        private bool _hasFile;

        public bool HasFile
        {
            get { return _hasFile; }
            // Setting true, even again, reopens the notification with the ReadyForUpdate text.
            set
            {
                _hasFile = value;
                if (value == true)
                {
                    _notyficationHandler.Messange = ZalraNiaSettings.Lang.ReadValue("Dialogs", "ReadyForUpdate");
                    _notyficationHandler.IsOpen = true;
                }
                RaisePropertyChanged("HasFile");
                RaisePropertyChanged("Msg");
            }
        }


        private string _downloadedFilePath;
        public string DownloadedFilePath
        {
            get { return _downloadedFilePath; }
            // Null or empty clears HasFile; any other text sets it without checking that the file
            // exists.
            set { _downloadedFilePath = value; this.HasFile = string.IsNullOrEmpty(value) ? false : true; RaisePropertyChanged("DownloadedFilePath"); }
        }

        /// <summary>
        /// A fixed caption, not read from the language resources.
        /// </summary>
        public string DownloadLabel
        {
            get
            {
                return "Status";
            }
        }

        private RelayCommand<object> _beginUpdate;

        public ICommand BeginUpdate
        {
            get { return _beginUpdate; }
            set { _beginUpdate = (RelayCommand<object>)value; RaisePropertyChanged("BeginUpdate"); }
        }



    }
}
