/*
 * Drives the login dialog. The values typed into UserName and UserPassword are encoded with
 * PatTools.Encode and matched against the full and program-only inspectors in the settings
 * context. A match is stored in User and passed to the inherited OnConfirmRequest command. A miss
 * sets ErrorMessange, which also sets HasErrors. The exit command shuts down the whole application
 * rather than just closing the dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZalraNia.Model;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Model.SettingsProvider;
using System.Linq;
using ZalraNia.Helpers.Tools;

namespace ZalraNia.ViewModel
{
    public class LoginViewModel : ModalViewModel
    {
        #region Fields

        private string _errorMessange;
        private bool _hasErrors;
        private string _userName;
        private string _userPassword;
        private Inspector _user;

        private RelayCommand<object> _onLogin;
        private RelayCommand<object> _onExit;
        #endregion

        #region Properties

        public string ErrorMessange
        {
            get { return _errorMessange; }
            set
            {
                _errorMessange = value;
                RaisePropertyChanged("ErrorMessange");
                // Only a non-empty message sets HasErrors; an empty or null message leaves it as
                // it was, and no shown code sets it back to false after construction.
                if (!string.IsNullOrEmpty(_errorMessange))
                    HasErrors = true;
            }
        }

        public string UserPasswordText
        {
            get
            {
                // Labels are read from the language resource on each get, so they follow the
                // current language.
                return ZalraNiaSettings.Lang.ReadValue("Password");
            }
        }
        public string UserNameText
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("PopupGrid", "LoginLabel");
            }
        }
        public bool HasErrors
        {
            get { return _hasErrors; }
            private set
            {
                _hasErrors = value;
                RaisePropertyChanged("HasErrors");
            }
        }
        #endregion

        public LoginViewModel()
            : base()
        {
            _hasErrors = false;
            _errorMessange = string.Empty;
            _onLogin = new RelayCommand<object>((x) =>
            {
                // Stored logins and passwords are kept encoded, so the typed values are encoded
                // before comparing rather than decoding the stored ones.
                string usrName = PatTools.Encode(_userName);
                string usrPwd = PatTools.Encode(_userPassword);

                // Login and password must both match exactly, and inspectors of other types cannot
                // log in here; if several match, only the first is used.
                Inspector foundIns = ZalraNiaSettings.SettingsContext.Inspectors
                    .Where(u => (u.Type == InspectorType.FullInspector || u.Type == InspectorType.ProgramOnlyInspector)
                        && u.Password == usrPwd
                        && u.Login == usrName)
                    .FirstOrDefault();

                if (foundIns != null)
                {
                    User = foundIns;
                    // OnConfirmRequest is inherited and must be assigned before login runs, or
                    // Execute on a null command throws NullReferenceException.
                    OnConfirmRequest.Execute(foundIns);                    
                }
                else
                {
                    // A failed attempt keeps the typed values and only shows the localized error.
                    ErrorMessange = ZalraNiaSettings.Lang.ReadValue("Dialogs", "LoginError");
                }
            });
            
                _onExit = new RelayCommand<object>((x) =>
                {
                    // if user want close app before executing login window close app
                    Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    // The main window is closed explicitly so that the OnMainWindowClose mode
                    // takes effect, and Shutdown then ends the application in any case.
                    Application.Current.MainWindow.Close();
                    Application.Current.Shutdown();
                });                
        }

        #region Properties
        
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                _userPassword = value;
                RaisePropertyChanged("UserPassword");
            }
        }
        
        public Inspector User
        {
            get { return _user; }
            // Set only by a successful login.
            private set
            {
                _user = value;
            }
        }

        public ICommand OnLogin
        {
            get { return _onLogin; }
            // The cast means only a RelayCommand<object> can be assigned; any other ICommand
            // throws InvalidCastException.
            set { _onLogin = (RelayCommand<object>)value; RaisePropertyChanged("OnLogin"); }
        }
        public ICommand OnExit
        {
            get { return _onExit; }
            set { _onExit = (RelayCommand<object>)value; RaisePropertyChanged("OnExit"); }
        }

        
        #endregion
    }
}
