/*
 * Holds one Meter for a details dialog, plus four field captions (name, type/model, cycle, test
 * date) looked up once in the language settings when the dialog is created. The dialog works on
 * whatever Meter object it is given. In this code that is either a fresh meter or a scratch copy,
 * so the caller decides what happens on confirm.
 */
using System;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel
{
    public class MeterDetailsViewModel : ModalViewModel
    {
        private Meter _meter;
        private String _nameText, _typeText, _cycleText, _testDateText;
        /// <summary>
        /// Pobiera lub ustawia miernik
        /// </summary>
        public Meter Meter
        {
            get { return _meter; }
            // Notifies only when a different value is assigned. The constructor sets the field
            // directly, so the initial meter raises no notification.
            set { if (this._meter != value) { _meter = value; RaisePropertyChanged("Meter"); } }
        }
        public MeterDetailsViewModel(Meter Meter)
            : base()
        {
            _meter = Meter;
            // The captions are read once here, so later language changes reach an open dialog only
            // through these setters.
            _nameText = ZalraNiaSettings.Lang.ReadValue("Name");
            _typeText = ZalraNiaSettings.Lang.ReadValue("TypeModel");
            _cycleText = ZalraNiaSettings.Lang.ReadValue("Cycle");
            _testDateText = ZalraNiaSettings.Lang.ReadValue("MainReportGrid","TestDate");

        }

        /// <summary>
        /// Pobiera lub ustawia NameText
        /// </summary>
        public String NameText
        {
            get { return _nameText; }
            set { if (_nameText != value) { _nameText = value; RaisePropertyChanged("NameText"); } }
        }

        /// <summary>
        /// Pobiera lub ustawia TypeText
        /// </summary>
        public String TypeText
        {
            get { return _typeText; }
            set { if (_typeText != value) { _typeText = value; RaisePropertyChanged("TypeText"); } }
        }

        /// <summary>
        /// Pobiera lub ustawia CycleText
        /// </summary>
        public String CycleText
        {
            get { return _cycleText; }
            set { if (_cycleText != value) { _cycleText = value; RaisePropertyChanged("CycleText"); } }
        }
        /// <summary>
        /// Pobiera lub ustawia TestDateText
        /// </summary>
        public String TestDateText
        {
            get { return _testDateText; }
            set { if (_testDateText != value) { _testDateText = value; RaisePropertyChanged("TestDateText"); } }
        }
    }
}
