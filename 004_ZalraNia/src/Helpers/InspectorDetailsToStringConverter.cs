/*
 * Converts an Inspector into its decoded Login, decoded Email or, for any other parameter, decoded
 * Password; the parameter is compared without regard to case. Along the way, Convert records each
 * Inspector under its undecoded Login or Email. ConvertBack then returns the recorded Inspector
 * for a matching value. Only inspectors that have passed through Convert can be found.
 */
using System;
using System.Collections.Generic;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Helpers.Tools;

namespace ZalraNia.Helpers
{
    public class InspectorDetailsToStringConverter:System.Windows.Data.IValueConverter
    {
        #region variables
        /// <summary>
        /// Each key keeps the first Inspector recorded for it; later inspectors with the same Login
        /// or Email are not stored.
        /// </summary>
        Dictionary<string, Inspector> _login = new Dictionary<string, Inspector>();
        Dictionary<string, Inspector> _email = new Dictionary<string, Inspector>();
        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           
                if (parameter is string && value is Inspector)
                {
                    Inspector temp = value as Inspector;

                    string param = (parameter as string).ToLower();

                    if (param == "login")
                    {
                        if (!_login.ContainsKey(temp.Login))
                            _login.Add(temp.Login, temp);
                        return temp.Login.Decode();

                    }
                    else if (param == "email")
                    {
                        if (!_email.ContainsKey(temp.Email))
                            _email.Add(temp.Email, temp);

                        return temp.Email.Decode();

                    }
                    return temp.Password.Decode();
                }
                return string.Empty;
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
           
            if (parameter is string)
            {
                string s = (parameter as string).ToLower();
                // The lookup compares value.ToString() with the recorded keys, which are the
                // undecoded Login and Email strings. A parameter other than login or email, or no
                // match, gives null.
                if (s == "login" && value!=null && _login.ContainsKey(value.ToString()))
                    return _login[value.ToString()];
                if (s == "email" && value != null && _email.ContainsKey(value.ToString()))
                    return _email[value.ToString()];
                
                return null;
            }
           
            return null;
        }

        #endregion
    }
}
