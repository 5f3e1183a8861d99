/*
 * Drives the first-start window, where the user chooses a language and a data folder. The
 * constructor preselects a language matching the current culture and a default data path, and
 * wires two commands. One opens a folder picker. The other saves the choices to Settings.Default,
 * creates the settings context, and then replaces the current main window with MainWindow. The two
 * steps run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Properties;
using ZalraNia.Model;
using System.Windows;
using System.Windows.Input;
using ZalraNia.Helpers.Tools;

namespace ZalraNia.ViewModel
{
    public class FirstStartViewModel : ObservableObject
    {
        private String _databasePath;

        private RelayCommand<object> _showDirectoryChooser;

        private LanguageResource _selectedLang;

        #region Properties
        private RelayCommand<object> _proceedToMainWindow;

        /// <summary>
        /// Folder where data will be stored. It is preset from
        /// ZalraNiaSettings.GetDataLocalizationPath and written to
        /// Settings.Default.DataLocalization on proceed.
        /// </summary>
        public String DataLocalization 
        { 
            get { return _databasePath; } 
            set 
            { 
                _databasePath = value;
                RaisePropertyChanged("DataLocalization");
            }
        }

        public ICommand ShowDirectoryChooser 
        {
            get { return _showDirectoryChooser; }
            set
            {
                _showDirectoryChooser = (RelayCommand<object>)value;
                RaisePropertyChanged("ShowDirectoryChooser");
            }
        }

        /// <summary>
        /// Open a dialog to pick a directory where user wish to store data.
        /// </summary>
        private void ShowDirectoryPickerDialog()
        {
            // The path changes only when the dialog returns OK; cancelling keeps the previous
            // value.
            System.Windows.Forms.FolderBrowserDialog dial = new System.Windows.Forms.FolderBrowserDialog();
            if (dial.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DataLocalization = dial.SelectedPath;
            }
        }

        /// <summary>
        /// Filled once in the constructor from LanguageResource.GetAvailableLanguages.
        /// </summary>
        public List<LanguageResource> AvailableLanguages { get; set; }

        public LanguageResource SelectedLang 
        { 
            get { return _selectedLang; } 
            set 
            {
                _selectedLang = value;
                RaisePropertyChanged("SelectedLang");
            } 
        }

        public ICommand ProceedToMainWindow
        {
            get { return _proceedToMainWindow; }
            set
            {
                _proceedToMainWindow = (RelayCommand<object>)value;
                RaisePropertyChanged("ProceedToMainWindow");
            }
        }

        /// <summary>
        /// Accept changes, dispose current window and run application
        /// </summary>
        private void ProceedToMain()
        {
            // The new window is constructed before the current one is closed. MainWindow is then
            // reassigned, and only afterwards is ShutdownMode set to OnMainWindowClose, so closing
            // the new window ends the application.
            try
            {
                // Save new values into settings file
                SaveSettings();

                // Show main window
                MainWindow mw = new MainWindow();
                Application.Current.MainWindow.Close();
                Application.Current.MainWindow = mw;
                Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
                mw.Show();
            }
            catch (Exception ex)
            {
                // Errors from saving or window creation are logged and not rethrown, so the
                // command returns normally.
                Logger.LogError(ex);
            }
        }

        private void SaveSettings()
        {
            // Stores the chosen language's DataLocalization value as the Lang setting.
            // CreateSettingsContext runs only after Save has returned.
            Settings.Default.Lang = _selectedLang.DataLocalization;
            Settings.Default.DataLocalization = _databasePath;
            Settings.Default.Save();

            ZalraNiaSettings.CreateSettingsContext();
        }

        #endregion



        // Constructor
        public FirstStartViewModel() : base() 
        {
            // Gets available languages
            AvailableLanguages = LanguageResource.GetAvailableLanguages();

            // Gets current-region language based system language and chooser it to default one.
            LanguageResource defLang = AvailableLanguages.Where(x => x.TwoIsoName.Equals(System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToUpper())).FirstOrDefault();

            // Matching compares TwoIsoName with the culture's two-letter code in upper case. For
            // example, culture "pl-PL" gives "pl", which becomes "PL", and Equals is
            // case-sensitive.
            if (defLang != null)
            {
                _selectedLang = defLang;
            }
            else
            { // if the system language cannot be detected or is not available then set English (US) language by default
                // Falls back to the "EN" entry. If that is also absent, FirstOrDefault leaves
                // _selectedLang null.
                _selectedLang = AvailableLanguages.Where(x => x.TwoIsoName.Equals("EN")).FirstOrDefault();
            }

            // Get default, user file location
            DataLocalization = ZalraNiaSettings.GetDataLocalizationPath();
            
            #region Commands initializatation
            // The commands only delegate to the private methods above; neither takes its parameter
            // into account.
            _showDirectoryChooser = new RelayCommand<Object>((x) =>
            {
                ShowDirectoryPickerDialog();
            });

            _proceedToMainWindow = new RelayCommand<Object>((x) =>
            {
                ProceedToMain();
            });

            #endregion
        }


    }
}
