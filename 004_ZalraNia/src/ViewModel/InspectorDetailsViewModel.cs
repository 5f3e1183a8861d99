/*
 * Backs the inspector details dialog. The constructor keeps the given Inspector, decodes its
 * stored Login and Password into separate properties, lists every InspectorType as an available
 * role and reads all field labels from the language settings. Edits to Login and Password change
 * only these properties, not the Inspector object. Each string property raises PropertyChanged
 * only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalraNia.Model;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Inspector view
    /// </summary>
    public class InspectorDetailsViewModel : ModalViewModel
    {
        /// <summary>
        /// Gets the inspector.
        /// </summary>
        public Inspector Inspector
        {
            // Set once in the constructor; the private setter stops callers from swapping the
            // inspector being shown.
            get; private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectorDetailsViewModel"/> class.
        /// </summary>
        /// <param name="Inspector">The inspector.</param>
        public InspectorDetailsViewModel(Inspector Inspector)
        {
            this.Inspector = Inspector;
            // A null Inspector throws here, after the Inspector property has already been
            // assigned.
            Password = ZalraNia.Helpers.Tools.PatTools.Decode(Inspector.Password);
            Login = ZalraNia.Helpers.Tools.PatTools.Decode(Inspector.Login);
            // Every value of InspectorType, in ascending order of the underlying values, so new
            // enum members appear in the list with no other change.
            _availableRoles = ((InspectorType[])Enum.GetValues(typeof(InspectorType))).ToList();
            NameLabel = Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("SearchView", "Name");
            PasswordLabel = Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Password");
            LoginLabel = Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("PopupGrid", "LoginLabel");
            EmailLabel = Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("PopupGrid", "EmailLabel");
            TypeLabel = Model.SettingsProvider.ZalraNiaSettings.Lang.ReadValue("PopupGrid", "Roles");
        }

        private List<InspectorType> _availableRoles;

        /// <summary>
        /// Gets or sets the available roles.
        /// </summary>
        public List<InspectorType> AvailableRoles
        {
            get
            {
                return _availableRoles;
            }
            set
            {
                // No notification is raised, so a view already bound to the list doesn't see a
                // replacement.
                _availableRoles = value;
            }
        }

        private string _Login;

        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        public string Login
        {
            get
            {
                return _Login;
            }
            set
            {
                // Assigning the current value does nothing and raises no event; the label
                // properties below use the same check.
                if (_Login != value)
                {
                    _Login = value;
                    RaisePropertyChanged("Login");
                }
            }
        }

        private string _password;

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Holds the decoded string produced in the constructor, not the encoded value
                // stored on the Inspector.
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        private string _NameLabel;

        /// <summary>
        /// Gets or sets the name label.
        /// </summary>
        public string NameLabel
        {
            get
            {
                return _NameLabel;
            }
            set
            {
                if (_NameLabel != value)
                {
                    _NameLabel = value;
                    RaisePropertyChanged("NameLabel");
                }
            }
        }

        private string _LoginLabel;

        /// <summary>
        /// Gets or sets the login label.
        /// </summary>
        public string LoginLabel
        {
            get
            {
                return _LoginLabel;
            }
            set
            {
                if (_LoginLabel != value)
                {
                    _LoginLabel = value;
                    RaisePropertyChanged("LoginLabel");
                }
            }
        }

        private string _PasswordLabel;

        /// <summary>
        /// Gets or sets the password label.
        /// </summary>
        public string PasswordLabel
        {
            get
            {
                return _PasswordLabel;
            }
            set
            {
                if (_PasswordLabel != value)
                {
                    _PasswordLabel = value;
                    RaisePropertyChanged("PasswordLabel");
                }
            }
        }

        private string _EmailLabel;

        /// <summary>
        /// Gets or sets the email label.
        /// </summary>
        public string EmailLabel
        {
            get
            {
                return _EmailLabel;
            }
            set
            {
                if (_EmailLabel != value)
                {
                    _EmailLabel = value;
                    RaisePropertyChanged("EmailLabel");
                }
            }
        }

        private string _TypeLabel;

        /// <summary>
        /// Gets or sets the type label.
        /// </summary>
        public string TypeLabel
        {
            get
            {
                return _TypeLabel;
            }
            set
            {
                if (_TypeLabel != value)
                {
                    _TypeLabel = value;
                    RaisePropertyChanged("TypeLabel");
                }
            }
        }
    }
}
