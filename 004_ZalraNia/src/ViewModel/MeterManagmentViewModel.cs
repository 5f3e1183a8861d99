/*
 * Backs the meter management list. Meters is an observable collection filled from the settings
 * context's meter list, and three commands open a modal dialog by assigning ModalPopup. Adding and
 * deleting change both lists, and do so only when the dialog's confirm command runs, which also
 * closes the dialog. Editing works on a scratch copy and writes its fields back into the selected
 * meter on confirm, so nothing changes before that point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalraNia.Helpers;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel
{
    public class MeterManagmentViewModel : ModalViewModel
    {
        private Meter _selectedMeter_;
        /// <summary>
        /// Pobiera lub ustawia wybrany miernik
        /// </summary>
        public Meter SelectedMeter
        {
            get
            {
                return _selectedMeter_;
            }
            set
            {
                _selectedMeter_ = value;
                RaisePropertyChanged("SelectedMeter");
            }
        }
        private ObservableCollection<Model.Structure.Settings.Meter> _meters;

        /// <summary>
        /// Pobiera lub ustawia kolekcję mierników
        /// </summary>
        public ObservableCollection<Model.Structure.Settings.Meter> Meters
        {
            get
            {
                return _meters;
            }
            set
            {
                _meters = value;
                RaisePropertyChanged("Meters");
            }
        }

        private RelayCommand<object> _onMeterDeletion;

        /// <summary>
        /// Pobiera lub ustawia komendę usuwającą miernik.
        /// </summary>
        public ICommand OnMeterDeletion
        {
            get
            {
                return _onMeterDeletion;
            }
            set
            {
                // The value is cast to RelayCommand<object>, so assigning any other ICommand
                // throws InvalidCastException; null is accepted.
                _onMeterDeletion = (RelayCommand<Object>)value;
                RaisePropertyChanged("OnMeterDeletion");
            }
        }
        private RelayCommand<object> _onEditMeter;
        /// <summary>
        /// Pobiera lub ustawia OnEditMeter
        /// </summary>
        public RelayCommand<object> OnEditMeter
        {
            get { return _onEditMeter; }
            set { if(_onEditMeter!=value){_onEditMeter = value; RaisePropertyChanged("OnEditMeter"); }}
        }

 
        private RelayCommand<object> _onAddMeter;
        /// <summary>
        /// Pobiera lub ustawia OnAddMeter
        /// </summary>
        public RelayCommand<object> OnAddMeter
        {
            get { return _onAddMeter; }
            set { if(_onAddMeter!=value){_onAddMeter = value;RaisePropertyChanged("OnAddMeter"); }}
        }

        public MeterManagmentViewModel()
            : base()
        {
            // This is a separate collection holding the same Meter instances as the settings
            // context, since Meter is a reference type. Additions and removals therefore have to
            // be made on both lists, while field edits on a meter show in both.
            Meters = new ObservableCollection<Meter>(ZalraNiaSettings.SettingsContext.Meters.ToList<Meter>());
            _onMeterDeletion = new RelayCommand<object>(x =>
            {
                // The meter is looked up in three steps: first the command parameter itself, then
                // the data context behind a menu item passed as the parameter, then the current
                // selection. If none is found, the command does nothing.
                Meter _meter = x as Meter;
                if (_meter == null)
                    _meter = RetrieveDataContextAsObject.RetrieveFromMenuItemContent(x) as Meter;
                if (_meter == null)
                    _meter = SelectedMeter;
                if (_meter != null)
                {
                    ModalPopup = new ModalViewModel()
                    {
                        Caption = ZalraNiaSettings.Lang.ReadValue("Dialogs", "Confirmation"),
                        Message = ZalraNiaSettings.Lang.ReadValue("Dialogs", "UniwersalDeletion"),
                        OnConfirmRequest = new RelayCommand<object>(y =>
                            {
                                // Removes the meter from the settings list first, then from the
                                // displayed collection, then closes the dialog. The captured meter
                                // is the one resolved when the command was invoked, even if the
                                // selection has changed since.
                                ZalraNiaSettings.SettingsContext.Meters.Remove(_meter);
                                Meters.Remove(_meter);
                                ModalPopup.CloseModalWindow();
                            })
                    };
                }
            });
            _onAddMeter = new RelayCommand<object>(x =>
            {
                // These are the defaults for a new meter. The serial is seven zeros followed by
                // the current count plus one: for example, three meters give 00000004, and an
                // empty or null list gives 00000001.
                Meter _meter = new Meter() { Cycle = 12, Name = "PAT", SerialNo = "0000000" + (Meters != null && Meters.Count > 0 ? Meters.Count + 1 : 1).ToString(), Type = "PAT" };

                ModalPopup = new MeterDetailsViewModel(_meter)
                {
                    OnConfirmRequest = new RelayCommand<object>(y =>
                    {
                        // The new meter enters both lists only here, when confirm runs.
                        Meters.Add(_meter);
                        ZalraNiaSettings.SettingsContext.Meters.Add(_meter);
                        ModalPopup.CloseModalWindow();
                    })
                };
            });
            _onEditMeter = new RelayCommand<object>(x =>
                {
                    // With no selection the command does nothing. Otherwise the dialog edits a
                    // copy of all five fields, so the selected meter stays unchanged until
                    // confirm.
                    if (SelectedMeter != null)
                    {
                        Meter _meter = new Meter() {Cycle = SelectedMeter.Cycle, Name = SelectedMeter.Name, SerialNo = SelectedMeter.SerialNo, Type = SelectedMeter.Type, TestDate = SelectedMeter.TestDate };

                        ModalPopup = new MeterDetailsViewModel(_meter)
                        {
                            OnConfirmRequest = new RelayCommand<object>(y =>
                                {
                                    // Copies the five fields back onto the selected meter in
                                    // place. Because it is the same instance the settings context
                                    // holds, no list needs updating.
                                    SelectedMeter.Cycle = _meter.Cycle;
                                    SelectedMeter.Name = _meter.Name;
                                    SelectedMeter.SerialNo = _meter.SerialNo;
                                    SelectedMeter.TestDate = _meter.TestDate;
                                    SelectedMeter.Type = _meter.Type;
                                    ModalPopup.CloseModalWindow();
                                })
                        };
                    }
                });
        }
    }
}
