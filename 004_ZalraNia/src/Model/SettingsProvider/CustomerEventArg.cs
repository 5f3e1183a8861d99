/*
 * Carries one customer identifier string as event data; the constructor sets it and the property
 * can later replace it.
 */
using System;

namespace ZalraNia.Model.SettingsProvider
{
    public class CustomerEventArg : EventArgs
    {
        private String _customerId;

        public String CustomerId
        {
            get { return _customerId; }
            set { _customerId = value; }
        }

        public CustomerEventArg(String Id)
        {
            _customerId = Id;
        }
    }
}
