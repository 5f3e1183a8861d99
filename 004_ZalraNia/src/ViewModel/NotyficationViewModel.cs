/*
 * Holds the state of a notification popup: a message, an open flag and a localized title. IsOpen
 * and Messange notify only when their value actually changes, and CloseCommand sets IsOpen to
 * false.
 */
using System;

using ZalraNia.Model;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.ViewModel
{
    public class NotyficationViewModel : ObservableObject
    {
        public NotyficationViewModel()
        {
            // Closing only hides the popup, and Messange keeps its text.
            this.CloseCommand = new RelayCommand<object>(x => IsOpen = false);
            IsOpen = false;
        }

        public String InformationTitle
        {
            get { return "ZalraNia " + ZalraNiaSettings.Lang.ReadValue("OptionsGrid", "NotyficationHeader"); }
        }

        private Boolean _IsOpen = false;
        public Boolean IsOpen
        {
            get { return _IsOpen; }
            set { if (_IsOpen != value) { _IsOpen = value; RaisePropertyChanged("IsOpen"); } }
        }
        private String _Messange = null;
        public String Messange
        {
            get { return _Messange; }
            set { if (_Messange != value) { _Messange = value; RaisePropertyChanged("Messange"); } }
        }

        public RelayCommand<object> CloseCommand
        {
            get;
            private set;
        }
    }
}
