/*
 * Keeps a list of contact persons copied from ZalraNiaSettings.SettingsContext.ContactPersons and
 * offers add, edit and remove commands. Each command opens a modal dialog by assigning ModalPopup.
 * The change is applied only in that dialog's OnConfirmRequest, which updates both the settings
 * collection and PersonList. Choosing a person through SelectedPerson copies its values into the
 * flat display properties Name, Address, Phone, Email and Description. The field newPerson
 * persists between add operations as the object the add dialog edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Model.SettingsProvider;
using System.Collections.ObjectModel;

namespace ZalraNia.ViewModel
{
    public class ContactPersonsViewModel : ModalViewModel
    {
        #region Fields
        /// <summary>
        /// Blank ContactPerson with IsNew set to true. The add dialog edits this instance directly,
        /// and this same instance is what gets stored on confirm.
        /// </summary>
        private ContactPerson newPerson;

        private RelayCommand<Object> _onEditContactPerson;
        private RelayCommand<Object> _OnAddContactPerson;

        private String _name;
        private String _address;
        private String _phoneNo;
        private String _email;
        private String _description;
        /// <summary>
        /// Separate collection for the view, filled once in the constructor. Adds and removes must
        /// be applied here and to the settings collection separately.
        /// </summary>
        private ObservableCollection<ContactPerson> _personList;
        private ContactPerson _selectedPerson;

        private RelayCommand<Object> _onSavePerson;
        private RelayCommand<Object> _onCancel;
        private RelayCommand<Object> _onRemove;

        #endregion

        #region Constructor
        public ContactPersonsViewModel()
            : base()
        {
            // The ObservableCollection is built from a ToList snapshot, so it is a distinct
            // collection. Changing one does not change the other, which is why every command below
            // updates both.
            _personList = new ObservableCollection<ContactPerson>(ZalraNiaSettings.SettingsContext.ContactPersons.ToList());
            newPerson = new ContactPerson() { Address = "", Description = "", Email = "", IsNew = true, Name = "", Telephone = "" };
            #region Commands Initialization

            // Does nothing when no person is selected. Otherwise it shows a generic confirmation
            // dialog with localized caption and message, and deletion happens only if that dialog
            // is confirmed.
            _onRemove = new RelayCommand<Object>((x) =>
            {
                if (SelectedPerson != null)
                {
                    var _rem = new ModalViewModel() { Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation"), Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "UniwersalDeletion") };
                    _rem.OnConfirmRequest = new RelayCommand<object>((y) =>
                    {
                        // Both removals read SelectedPerson, so they must run before it is set to
                        // null. Clearing it then blanks all five display properties through the
                        // setter.
                        ZalraNiaSettings.SettingsContext.ContactPersons.Remove(SelectedPerson);
                        _personList.Remove(SelectedPerson);
                        SelectedPerson = null;
                        _rem.CloseModalWindow();
                    });
                    ModalPopup = _rem;
                }
            });

            // No selection is needed. The dialog is bound to newPerson itself, so values typed
            // into it are written into that object even before confirming.
            _OnAddContactPerson = new RelayCommand<Object>((x) =>
            {
                ContactPersonDetailsViewModel _newPersonDialog = new ContactPersonDetailsViewModel(newPerson);
                _newPersonDialog.OnConfirmRequest = new RelayCommand<object>((y) =>
                {
                    ZalraNiaSettings.SettingsContext.ContactPersons.Add(newPerson);
                    PersonList.Add(newPerson);
                    // Selecting the added person copies its values into the display properties.
                    SelectedPerson = newPerson;
                    newPerson = null; // always allocate space for a new person
                    // A fresh blank object is created so that the next add does not edit the
                    // instance that is now in the list.
                    newPerson = new ContactPerson() { Address = "", Description = "", Email = "", IsNew = true, Name = "", Telephone = "" };
                    _newPersonDialog.CloseModalWindow();
                });
                ModalPopup = _newPersonDialog;
            });

            // Edits a copy so that the selected person keeps its values unless the dialog is
            // confirmed. On confirm, the five fields are copied back one by one.
            _onEditContactPerson = new RelayCommand<Object>((x) =>
            {
                if (SelectedPerson != null)
                {
                    ContactPerson personClone = new ContactPerson() { Address = SelectedPerson.Address, Description = SelectedPerson.Description, Email = SelectedPerson.Email, Name = SelectedPerson.Name, Telephone = SelectedPerson.Telephone };
                    ContactPersonDetailsViewModel _editPersonDialog = new ContactPersonDetailsViewModel(personClone);
                    _editPersonDialog.OnConfirmRequest = new RelayCommand<object>((y) =>
                    {
                        // The detail fields shown by this view are refreshed by setting
                        // SelectedPerson again after the values are written back.
                        SelectedPerson.Name = personClone.Name;
                        SelectedPerson.Telephone = personClone.Telephone;
                        SelectedPerson.Email = personClone.Email;
                        SelectedPerson.Description = personClone.Description;
                        SelectedPerson.Address = personClone.Address;
                        SelectedPerson = SelectedPerson;
                        _editPersonDialog.CloseModalWindow();
                    });
                    ModalPopup = _editPersonDialog;
                }
            });

            #endregion
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each command setter raises PropertyChanged only when a different instance is assigned.
        /// </summary>
        public RelayCommand<Object> OnEditContactPerson
        {
            get { return _onEditContactPerson; }
            set { 
                if (_onEditContactPerson != value) 
                {
                    _onEditContactPerson = value;
                    RaisePropertyChanged("OnEditContactPerson");
                }
            }
        }

        public RelayCommand<Object> OnAddContactPerson
        {
            get { return _OnAddContactPerson; }
            set { 
                if (_OnAddContactPerson != value) 
                {
                    _OnAddContactPerson = value;
                    RaisePropertyChanged("OnAddContactPerson");
                }
            }
        }

        public RelayCommand<Object> OnRemoveContactPerson 
        { 
            get { return _onRemove; } 
            set
            {
                if (_onRemove != value)
                {
                    _onRemove = value;
                    RaisePropertyChanged("OnRemoveContactPerson");
                }
            }
        }

        /// <summary>
        /// Display-only copy of the selected person's name. Setting it does not write back to the
        /// ContactPerson; edits go through the edit command.
        /// </summary>
        public String Name 
        { 
            get { return _name; } 
            set 
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public String Address 
        { 
            get { return _address; } 
            set 
            {
                _address = value;
                RaisePropertyChanged("Address");
            }
        }

        /// <summary>
        /// Mirrors ContactPerson.Telephone under a different name.
        /// </summary>
        public String Phone 
        { 
            get { return _phoneNo; } 
            set 
            {
                _phoneNo = value;
                RaisePropertyChanged("Phone");
            }
        }

        public String Email 
        { 
            get { return _email; } 
            set 
            {
                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        public String Description 
        { 
            get { return _description; } 
            set 
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Replacing the collection does not change the settings context or SelectedPerson.
        /// </summary>
        public ObservableCollection<ContactPerson> PersonList 
        { 
            get { return _personList; } 
            set 
            {
                _personList = value;
                RaisePropertyChanged("PersonList");
            }
        }

        /// <summary>
        /// Every assignment, including the same value again, rewrites all five display properties
        /// and raises a notification for each, then raises SelectedPerson last. Null yields empty
        /// strings rather than null.
        /// </summary>
        public ContactPerson SelectedPerson 
        { 
            get { return _selectedPerson; }
            set 
            {
                _selectedPerson = value;
                if (_selectedPerson != null)
                {
                    Name = _selectedPerson.Name;
                    Address = _selectedPerson.Address;
                    Phone = _selectedPerson.Telephone;
                    Email = _selectedPerson.Email;
                    Description = _selectedPerson.Description;
                }
                else
                {
                    Name = String.Empty;
                    Address = String.Empty;
                    Phone = String.Empty;
                    Email = String.Empty;
                    Description = String.Empty;
                }
                RaisePropertyChanged("SelectedPerson");
            }
        }

        /// <summary>
        /// The setter casts the ICommand to RelayCommand&lt;object&gt;, so assigning an ICommand of
        /// another type throws InvalidCastException. A null value passes through.
        /// </summary>
        public ICommand OnSavePerson 
        { 
            get { return _onSavePerson; }
            set
            {
                _onSavePerson = (RelayCommand<object>)value;
                RaisePropertyChanged("OnSavePerson");
            }
        }

        public ICommand OnCancel
        {
            get { return _onCancel; }
            set
            {
                _onCancel = (RelayCommand<object>)value;
                RaisePropertyChanged("OnCancel");
            }
        }

        /// <summary>
        /// Reads and writes the same _onRemove field as OnRemoveContactPerson, so setting either
        /// one replaces the command for both. Only the name of the setter that was used gets a
        /// change notification.
        /// </summary>
        public ICommand OnRemove
        {
            get { return _onRemove; }
            set
            {
                _onRemove = (RelayCommand<object>)value;
                RaisePropertyChanged("OnRemove");
            }
        }

        #endregion
    }
}
