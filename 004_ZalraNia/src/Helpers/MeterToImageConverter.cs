/*
 * Picks a meter image from the first window's Resources by looking for substrings in the meter's
 * name. Any other value gives null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Model.SettingsProvider;
using System.Windows;

namespace ZalraNia.Helpers
{
   public class MeterToImageConverter:IValueConverter
    {
       

        #region IValueConverter Members

        /// <summary>
        /// return image depending on meter
        /// </summary>
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Meter)
            {
                Meter temp = (value as Meter);

                // The 805/806 check must come before the broader "8" check, because those names
                // also contain "8". For example, "PAT806" gives PAT805, "PAT810" gives PAT8xx, and
                // a name containing neither "8" nor "iP" gives UnknownMeter.
                if (temp.Name.Contains("805") || temp.Name.Contains("806"))
                    return System.Windows.Application.Current.Windows[0].Resources["PAT805"];
                if (temp.Name.Contains("8") || temp.Name.Contains("iP"))
                    return System.Windows.Application.Current.Windows[0].Resources["PAT8xx"];
                return System.Windows.Application.Current.Windows[0].Resources["UnknownMeter"];
            }
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
