/*
 * Holds one grid row's text fields and raises PropertyChanged on every assignment, even when the
 * value is unchanged. Assigning AvailableOptions recomputes Value and Limit from the list against
 * the current Name, so Name should be set first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZalraNia.ViewModel
{
    public class GridRowViewModel :INotifyPropertyChanged
    {
        private String _name;
        private String _value;
        private String _limit;
        private String _evaluation;
        private List<String> _availableOptions;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(String propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Copying the delegate to a local stops a subscriber removed after the null check from
            // causing a call on null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        public String Name
        {
            get { return _name; }
            set { _name = value; this.RaisePropertyChanged("Name"); }
        }
        public String Value
        {
            get { return _value; }
            set { _value = value; this.RaisePropertyChanged("Value"); }
        }
        public String Limit
        {
            get { return _limit; }
            set { _limit = value; this.RaisePropertyChanged("Limit"); }
        }
        public String Evaluation
        {
            get { return _evaluation; }
            set { _evaluation = value; this.RaisePropertyChanged("Evaluation"); }
        }
        public List<String> AvailableOptions
        {
            get { return _availableOptions; }
            set
            {
                _availableOptions = value;

                // Value becomes the first option equal to Name, or null; a null list throws here.
                // For Name "A" and options ["A","B"], Value is "A".
                Value = _availableOptions.Where(v => v==this.Name).FirstOrDefault();
                // Limit is set only when Name itself contains "Limit": Name "MaxLimit" in the list
                // gives "MaxLimit", Name "A" gives null.
                Limit = _availableOptions.Where(v => v == this.Name && v.Contains("Limit")).FirstOrDefault();
                this.RaisePropertyChanged("AvailableOptions");
            }
        }

    }
}
