/*
 * Translates a bound value through a LangProvider. A key is built from the value with spaces, dots
 * and slashes removed; the parameter, if given, is passed as the second argument. Lang is a
 * dependency property on this Freezable and is filled from ZalraNiaSettings.Lang on the first
 * Convert if it is still null. Errors are logged and give an empty string.
 */
using System;
using System.Windows.Data;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using System.Windows;

namespace ZalraNia.Helpers
{
   public class LangProviderHelper:System.Windows.Freezable,IValueConverter
    {
        #region Properties

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(
            "Lang", typeof(LangProvider), typeof(LangProviderHelper),
            new UIPropertyMetadata(null));

        public LangProvider Lang
        {
            get { return (LangProvider)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }


        public LangProviderHelper() { }

        #endregion


        protected override Freezable CreateInstanceCore()
        {
            return new LangProviderHelper();
        }

        #region IValueConverter Members

       
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                if (Lang==null)
                {
                    Lang = ZalraNiaSettings.Lang;
                }
                string temp = string.Empty;
                
                if (Lang != null && value != null && parameter != null)
                {
                    
                    // For example, the value "Visual Inspection" with the parameter "Name" reads
                    // ("VisualInspection", "Name"). If that entry is empty, the parameter's own
                    // text is returned.
                    temp = Lang.ReadValue(value.ToString().Replace(" ", "").Replace(".", "").Replace("/", ""),parameter.ToString());
                    if (string.IsNullOrEmpty(temp))
                        temp = (parameter ).ToString();
                }
                   
                else if (Lang != null && value != null)
                   {
                       // Without a parameter a single key is read; for example, "R/PE" becomes
                       // "RPE". An empty result falls back to the original value text.
                       temp = Lang.ReadValue(value.ToString().Replace(" ","").Replace(".","").Replace("/",""));
                       if (string.IsNullOrEmpty(temp))
                           temp = value.ToString();
                   }
                // A null value, or a Lang still null, returns an empty string.
                return temp;
            }
            catch (Exception err)
            {
                Logger.LogInfo("Error in langProvider");
                Logger.LogError(err);
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, and null is returned.
            return null;
        }

        #endregion
    }
}
