/*
 * Backs an inspector editing screen. The constructor loads the full and program-only inspectors
 * from the shared settings context into a bindable list and builds the add, edit, remove and
 * password-reset commands. Add, edit and remove each open a dialog view model through ModalPopup
 * and change data only in that dialog's confirm command, so nothing changes unless the user
 * confirms. Logins and passwords are held on Inspector objects in their PatTools.Encode form, and
 * InspectorLogin exposes the decoded login of the selected inspector.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalraNia.Model;
using System.Windows.Input;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Helpers.Tools;

namespace ZalraNia.ViewModel
{
    public class InspectorsEditorViewModel:ModalViewModel
    {
        private RelayCommand<object> _onRestartPassword;
        private ObservableCollection<Inspector> _inspectorList;
        private Inspector _selectedInspector;
        /// <summary>
        /// Every InspectorType value, offered as a role choice; unlike InspectorList it is not
        /// limited to the two listed types.
        /// </summary>
        private List<InspectorType> _availableRoles;

        private RelayCommand<object> _onAddInspector, _onEditInspector, _onRemoveInspector;
        
        public InspectorsEditorViewModel()
            : base()
        {
            // Enum.GetValues returns the values sorted by their underlying numeric value, so roles
            // appear in that order.
            _availableRoles = ((InspectorType[])Enum.GetValues(typeof(InspectorType))).ToList();
            // Inspectors of any other type stay in the settings context but are never shown or
            // edited on this screen.
            _inspectorList = new ObservableCollection<Inspector>(ZalraNiaSettings
                .SettingsContext
                .Inspectors
                .Where(i => (i.Type == InspectorType.FullInspector ||
                            i.Type == InspectorType.ProgramOnlyInspector)).ToList());
            // Template whose Name, Login, Type and Email seed each inspector created by the add
            // command; each add copies them into a fresh object, so the template itself is never
            // added.
            Inspector newInspector = new Inspector()
            {
                  Login = ZalraNiaSettings.Lang.ReadValue("DefaultValues", "NewEnter")
                , Password = "patplus"
                , Email = ZalraNiaSettings.Lang.ReadValue("DefaultValues", "NewEnter")
                , IsNew = true
                , Name = ZalraNiaSettings.Lang.ReadValue("DefaultValues", "New")
                , Type = InspectorType.ProgramOnlyInspector                
            };
            // Resets the selected inspector's password to the encoded default at once, with no
            // dialog; with no selection nothing happens.
            _onRestartPassword = new RelayCommand<object>((x) =>
            {
                if (SelectedInspector != null)
                    SelectedInspector.Password = PatTools.Encode("patplus");
            });
            _onAddInspector = new RelayCommand<object>((x) =>
            {             
                // The password is stored encoded, matching how the login screen compares encoded
                // input against stored values.
                Inspector tmp = new Inspector()
                {
                    Name = newInspector.Name,
                    Login = newInspector.Login,
                    Password = PatTools.Encode("patplus"),
                    Type = newInspector.Type,
                    Email = newInspector.Email
                };
                InspectorDetailsViewModel modal = new InspectorDetailsViewModel(tmp);
                // On confirm, the dialog's typed login and password are encoded onto its
                // inspector, which is then added to the settings and to InspectorList and made the
                // selection.
                modal.OnConfirmRequest = new RelayCommand<object>((y) =>
                                                                {
                                                                    modal.Inspector.Login = PatTools.Encode(modal.Login);
                                                                    ZalraNiaSettings.SettingsContext.Inspectors.Add(modal.Inspector);
                                                                    modal.Inspector.Password = PatTools.Encode(modal.Password);
                                                                                                    
                                                                    InspectorList.Add(modal.Inspector);
                                                                    SelectedInspector = modal.Inspector;
                                                                    modal.CloseModalWindow();                                                                    
                                                                });
                ModalPopup = modal;
            });
            _onEditInspector = new RelayCommand<object>((x) =>
            {
                if (SelectedInspector != null)
                {
                    // The dialog edits a clone, so cancelling leaves the selected inspector
                    // untouched; only the confirm command copies values back.
                    InspectorDetailsViewModel modal = new
                        InspectorDetailsViewModel(SelectedInspector.Clone() as Inspector);
                    modal.OnConfirmRequest = new RelayCommand<object>((y) =>
                    {                                                    
                            // Fields are copied one by one onto the existing object, so any list
                            // holding that object sees the change; login and password are encoded
                            // again from the dialog's plain text.
                            SelectedInspector.Password = PatTools.Encode(modal.Password);
                            SelectedInspector.Name = modal.Inspector.Name;
                            SelectedInspector.DocumentNo = modal.Inspector.DocumentNo;
                            SelectedInspector.Email = modal.Inspector.Email;
                            SelectedInspector.Login = PatTools.Encode(modal.Login);
                            SelectedInspector.Surrname = modal.Inspector.Surrname;
                            SelectedInspector.Type = modal.Inspector.Type;                                                        
                        
                        modal.CloseModalWindow();
                    });
                    ModalPopup = modal;
                }
            });
            _onRemoveInspector = new RelayCommand<object>((x) =>
            {
                if (SelectedInspector != null)
                {
                    // A plain confirmation dialog; the inspector is deleted only if the user
                    // confirms.
                    ModalViewModel modal = new ModalViewModel()
                    {
                        Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation")
                        ,
                        Message =
                            ZalraNiaSettings.Lang.ReadValue("Dialogs", "UniwersalDeletion")
                    };                                        
                    modal.OnConfirmRequest = new RelayCommand<object>((y) =>
                    {                        
                        // Removed from both the settings context and the displayed list so the two
                        // stay in step.
                        ZalraNiaSettings.SettingsContext.Inspectors.Remove(SelectedInspector);
                        InspectorList.Remove(SelectedInspector);
                        modal.CloseModalWindow();
                    });
                    ModalPopup = modal;
                }
            });
        }

        public ICommand OnRestartPassword
        {
            get { return _onRestartPassword; }
            set
            {
                // The cast means assigning an ICommand that is not a RelayCommand<object> throws
                // InvalidCastException.
                _onRestartPassword = (RelayCommand<object>)value;
                RaisePropertyChanged("OnRestartPassword");
            }
        }        

        /// <summary>
        /// Do tworzenia nowego inspektora tymczasowa właściwość która ma pomóc w tworzeniu
        /// </summary>
        public string InspectorLogin
        {
            get
            {
                // Returns the decoded login of the selected inspector, or an empty string when
                // nothing is selected.
                if (SelectedInspector != null)
                    return PatTools.Decode(SelectedInspector.Login);
                else
                    return string.Empty;
            }
            set
            {
                // With no selection the value is dropped, but the change notification is still
                // raised.
                if (SelectedInspector != null)
                    SelectedInspector.Login = PatTools.Encode(value);
                RaisePropertyChanged("InspectorLogin");
            }
        }
        
        public ObservableCollection<Inspector> InspectorList
        {
            get { return _inspectorList; }
            set
            {
                _inspectorList = value;
                RaisePropertyChanged("InspectorList");
            }
        }

        public Inspector SelectedInspector
        {
            get { return _selectedInspector; }
            set
            {
                _selectedInspector = value;
                // Assigning through InspectorLogin writes the login back through PatTools.Encode
                // and raises InspectorLogin's notification, so a bound login field refreshes for
                // the new selection.
                if (_selectedInspector != null)
                    InspectorLogin = PatTools.Decode(_selectedInspector.Login); 
                RaisePropertyChanged("SelectedInspector");
            }
        }        

        public List<InspectorType> AvailableRoles
        {
            get { return _availableRoles; }
            // No change notification is raised, so a view bound to this will not see a replaced
            // list.
            set { _availableRoles = value; }
        }

        public RelayCommand<object> OnAddInspector
        {
            get { return _onAddInspector; }
            // The inequality check skips the notification when the same command is assigned again.
            set { if (_onAddInspector != value) { _onAddInspector = value; RaisePropertyChanged("OnAddInspector"); } }
        }

        public RelayCommand<object> OnEditInspector
        {
            get { return _onEditInspector; }
            set { if (_onEditInspector != value) { _onEditInspector = value; RaisePropertyChanged("OnEditInspector"); } }
        }

        public RelayCommand<object> OnRemoveInspector
        {
            get { return _onRemoveInspector; }
            set { if (_onRemoveInspector != value) { _onRemoveInspector = value; RaisePropertyChanged("OnRemoveInspector"); } }
        }
    }
}
