/*
 * Exposes one Inspector account to an edit form. Each of Name, Login, Email, Password and Type
 * reads from and writes straight to the wrapped Inspector, and raises a change notification after
 * each write. The label properties supply captions, and all but one are looked up in the language
 * settings. Login and Password are kept in the Inspector in the form PatTools.Encode produces, and
 * are passed through PatTools.Decode when read.
 */
using System;
using System.Windows;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel
{
    public class ManageAccountViewModel : ModalViewModel
    {
        private Inspector _inspector;

        public string NameLabel
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("TemplateEditor", "Name");
            }
        }

        public string LoginLabel
        {
            get
            {
                // This is the only caption not taken from the language settings, so it shows the
                // same text in every language.
                return "Login";
            }
        }

        public string EmailLabel
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "EmailLabel");
            }
        }

        public string PasswordLabel
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("Password");
            }
        }

        public string TypeLabel
        {
            get
            {
                return ZalraNiaSettings.Lang.ReadValue("PopupGrid", "Roles");
            }
        }

        /// <summary>
        /// Keeps the passed Inspector. The properties below read and write it directly, with no
        /// cached copy of their own.
        /// </summary>
        public ManageAccountViewModel(Inspector Inspector)
        {
            _inspector = Inspector;
        }

        public string Name
        {
            get
            {
                return _inspector.Name;
            }
            set
            {
                _inspector.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Login
        {
            get
            {
                return PatTools.Decode(_inspector.Login);
            }
            set
            {
                // Stores the result of PatTools.Encode rather than the typed text, and the getter
                // passes it back through PatTools.Decode.
                _inspector.Login = PatTools.Encode(value);
                RaisePropertyChanged("Login");
            }
        }
        public string Email
        {
            get
            {
                return _inspector.Email;
            }
            set
            {
                _inspector.Email = value;
                RaisePropertyChanged("Email");
            }
        }
        public string Password
        {
            get
            {
                return PatTools.Decode(_inspector.Password);
            }
            set
            {
                _inspector.Password = PatTools.Encode(value);
                RaisePropertyChanged("Password");
            }
        }
        public string Type
        {
            get
            {
                return _inspector.Type.ToString();
            }
            set
            {
                InspectorType _parsed;
                // Text that does not name an InspectorType member, including null, leaves the type
                // unchanged and raises no notification. The match is case-sensitive, so the
                // getter's own ToString output parses back.
                if (Enum.TryParse<InspectorType>(value, out _parsed))
                {
                    _inspector.Type = _parsed;
                    RaisePropertyChanged("Type");
                }
            }
        }

    }
}
