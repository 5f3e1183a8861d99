/*
 * Two converters turn electrical test data into display text. ElectricalResultToTextConverter is a
 * Freezable so that Lang can be a dependency property; Lang starts as ZalraNiaSettings.Lang. It
 * translates a single ElectricalResult's value, or an ElectricalTest's results or main result,
 * using a LangProvider section chosen by test type or result key.
 * ElectricalTestToBaselineConverter builds a TextBlock from the test type's translated format
 * string, splitting it on braces into alternating full-size and half-size runs. Neither converter
 * supports ConvertBack.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using System.Windows;

namespace ZalraNia.Helpers
{
  public  class ElectricalResultToTextConverter:System.Windows.Freezable, IValueConverter
    {
        #region Convertion

        #region Properties

        /// <summary>
        /// The field is named DataProperty but registers the name "Lang"; the Lang CLR property
        /// reads and writes it.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(
            "Lang", typeof(LangProvider), typeof(ElectricalResultToTextConverter),
            new UIPropertyMetadata(null));

        public LangProvider Lang
        {
            get { return (LangProvider)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public ElectricalResultToTextConverter()
        {
            Lang =ZalraNiaSettings.Lang;
        }
        #endregion

        /// <summary>
        /// Freezable clones are created through this method, so each copy starts again with Lang
        /// read from the settings.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ElectricalResultToTextConverter();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            #region result to text
            // The checks run in order and the first match wins. The key RPE_TestMetod, a parent
            // type of rcd, or any of the three iec spellings use ValueTranslations.
            // Visualinspection, and then keys containing "clamp" in any case, use DefaultValues.
            // Anything else returns the raw Value. Parent types are lowercased before comparison.
            if (value is ElectricalResult)
            {
                ElectricalResult result = value as ElectricalResult;
                if (result.Key == "RPE_TestMetod" || result.Parent.Type.ToLower() == "rcd")
                {
                   
                    return Lang.ReadValue("ValueTranslations", result.Value);
                }
                else if (result.Parent.Type.ToLower() == "iec"||result.Parent.Type.ToLower() == "iec_complite"||result.Parent.Type.ToLower() == "iec_complete")
                {

                    return Lang.ReadValue("ValueTranslations", result.Value);
                }

                else if (result.Parent.Type.ToLower() == "visualinspection")
                {
                    return Lang.ReadValue("DefaultValues", result.Value);
                    
                }
                else if (result!=null && result.Key != null && result.Key.ToLower().Contains("clamp"))
                {
                    return Lang.ReadValue("DefaultValues", result.Value);  
                }
                else
                    return result.Value;
                
                
                
            }
            #endregion

            #region Test ResultToText

            else if (value is ElectricalTest && (value as ElectricalTest).Type.ToLower() == "rcd")
            {

                // An RCD test becomes one "Key: Value" line per result, with both parts
                // translated. For example, a key translated as "{I}dn" with value "OK" becomes
                // "Idn: OK\n".
                ElectricalTest result = value as ElectricalTest;
                StringBuilder sb = new StringBuilder();

                foreach (var item in result.ElectricalResults)
                {
                    string temp;
                    temp = Lang.ReadValue("Translations", item.Key);
                    // The braces are stripped because this output is plain text; the baseline
                    // converter below treats braces as markers for the smaller runs.
                    sb.Append(temp.Replace("{", "").Replace("}", "") + ": ");
                    temp = Lang.ReadValue("ValueTranslations", item.Value );
                    sb.Append(temp.Replace("{", "").Replace("}", ""));
                    sb.Append("\n");

                }

                return sb.ToString();



                
            }
            else if (value is ElectricalTest)
                try
                {
                   
                    // For any other test, the translated MainResult is returned. If the
                    // translation is empty or ReadValue throws, the untranslated MainResult is
                    // returned instead.
                    string result=Lang.ReadValue("ValueTranslations", (value as ElectricalTest).MainResult);

                    if (!string.IsNullOrEmpty(result))
                        return result;
                    return (value as ElectricalTest).MainResult;
                }
                catch (Exception)
                {
                    
                   return (value as ElectricalTest).MainResult;
                }

            #endregion

            // Null, or any other value type, gives an empty string.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

    }

    #region Conversion with unit in BaseLine Style
    internal class ElectricalTestToBaselineConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is ElectricalTest)
            {
                var result = value as ElectricalTest;
                // The format string is the test type's entry in the Translations section. An empty
                // entry falls back to the raw type name.
                string formatString = ZalraNiaSettings.Lang.ReadValue("Translations", result.Type.ToString());
                if (string.IsNullOrEmpty(formatString)) formatString = result.Type;

                System.Windows.Controls.TextBlock txb = new System.Windows.Controls.TextBlock();


                if (txb != null)
                {
                    // Splitting on braces puts the text outside braces at even indexes and the
                    // text inside braces at odd indexes. For example, "R{PE}" gives ["R","PE",""]:
                    // "R" is a full-size run with Subscript alignment, "PE" is a Center-aligned
                    // run at half the TextBlock's font size truncated to an integer, and the empty
                    // piece is skipped.
                    string[] subStrings = formatString.Split(new char[] { '{', '}' });
                    txb.Inlines.Clear();
                    for (int i = 0; i < subStrings.Length; i++)
                    {
                        if (!String.IsNullOrEmpty(subStrings[i]))
                            txb.Inlines.Add(
                                new System.Windows.Documents.Run(subStrings[i])
                            {
                                BaselineAlignment = i % 2 == 0 ? System.Windows.BaselineAlignment.Subscript : System.Windows.BaselineAlignment.Center,
                                FontSize = i % 2 == 0 ? txb.FontSize : (int)(0.5 * txb.FontSize),
                            }
                            );
                    }
                }

               
                return txb;
               
            }

            // A value that is not a test gives an empty string rather than a TextBlock.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion
}
