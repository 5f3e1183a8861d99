/*
 * Exposes registration details for display, with change notification. The constructor copies user
 * name, mail, phone number and address from Registration once, so later changes there are not seen
 * by an existing instance.
 */
namespace ZalraNia.ViewModel
{
    using ZalraNia.Model.SettingsProvider;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Reflection;

    public class AboutViewModel : ObservableObject
    {
        private string _userName;
        private string _mail;
        private string _address;
        private string _phoneNumber;

        public AboutViewModel()
        {
            this._userName = Registration.UserName;
            this._mail = Registration.Mail;
            this._phoneNumber = Registration.PhoneNumber;
            this._address = Registration.Address;

        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string Mail
        {
            get
            {
                return _mail;
            }
            set
            {
                _mail = value;
                RaisePropertyChanged("Mail");
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                RaisePropertyChanged("Address");
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// Composed on each read from the localized RegisteredFor label, a line break and the four
        /// fields, with line breaks in Address turned into spaces; Address must be non-null.
        /// Setting the other properties does not notify FullInfo. Its own setter discards the value
        /// and only raises the notification.
        /// </summary>
        public string FullInfo
		{
            get 
			{
                return ZalraNiaSettings.Lang.ReadValue("MainForm", "RegisteredFor")+"\n" + UserName + " " + Address.Replace("\n", " ") + " " + Mail + " " + PhoneNumber + " "; 
			}
            set 
			{
                RaisePropertyChanged("FullInfo");
			}
        }
        public string Version
		{
            get
			{
                // The file version of the executing assembly's file, returned after the "ZalraNia
                // v" prefix.
                string myVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                return "ZalraNia v" + myVersion;
			}
		}
    }
}
