/*
 * Presents a ContactPerson together with label texts for its fields. The constructor stores the
 * person and reads five labels once from the ContactPersonGrid section of the language settings.
 * Despite their names, Telephone, Email and Description hold those label texts, not the person's
 * data. Label setters raise PropertyChanged only when the value actually changes, while the Person
 * setter raises it on every assignment.
 */
namespace ZalraNia.ViewModel
{

    using ZalraNia.Model.SettingsProvider;
    using ZalraNia.Model.Structure.Settings;

    public class ContactPersonDetailsViewModel : ModalViewModel
    {

        #region Fields
        private ContactPerson _person;
        private string _telephone;
        private string _email;
        private string _description;
        private string _addressLabel;
        private string _nameLabel;

        #endregion Fields

        public ContactPerson Person
        {
            get { return _person; }
            set
            {

                _person = value;
                this.RaisePropertyChanged("Person");
            }
        }

        public ContactPersonDetailsViewModel(ContactPerson Person)
            : base()
        {
            // Assigned to the field directly, so no PropertyChanged is raised during construction.
            _person = Person;

            // Labels are read only here; a later language change shows up only if the properties
            // are set again.
            this._telephone = ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "PhoneNoLabel");
            this._email = ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "EmailLabel");
            this._description = ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "DescriptionLabel");
            this._addressLabel = ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "AddressLabel");
            this._nameLabel = ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "NameLabel");
        }

        /// <summary>
        /// Holds the PhoneNoLabel text. Email and Description below likewise hold the EmailLabel
        /// and DescriptionLabel texts.
        /// </summary>
        public string Telephone
        {
            get
            {
                return _telephone;
            }
            set
            {
                if (this._telephone != value)
                {
                    _telephone = value;
                    this.RaisePropertyChanged("Telephone");
                }
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (this._email != value)
                {
                    this._email = value;
                    this.RaisePropertyChanged("Email");
                }

            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (this._description != value)
                {
                    this._description = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }

        public string AddressLabel
        {
            get
            {
                return this._addressLabel;
            }
            set
            {
                if (this._addressLabel != value)
                {
                    this._addressLabel = value;
                    this.RaisePropertyChanged("AddressLabel");
                }
            }
        }

        public string NameLabel
        {
            get
            {
                return this._nameLabel;
            }
            set
            {
                if (this._nameLabel != value)
                {
                    this._nameLabel = value;
                    this.RaisePropertyChanged("NameLabel");
                }
            }
        }

    }
}
