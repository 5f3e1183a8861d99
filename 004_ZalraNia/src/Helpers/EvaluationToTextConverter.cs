/*
 * Converts an Evaluation into either a brush or a text. The parameter "Foreground" returns the
 * pass or fail brush. Otherwise, when Lang is set (it starts as ZalraNiaSettings.Lang), the enum
 * name is translated from the DefaultValues section; PassedText or FailedText is returned only
 * when Lang is null. Being a Freezable lets Lang be a dependency property.
 */
using System;
using System.Windows.Data;
using ZalraNia.Model;
using ZalraNia.Model.Structure;
using ZalraNia.Helpers.Tools;
using System.Windows.Media;
using ZalraNia.Model.SettingsProvider;
using System.Windows;

namespace ZalraNia.Helpers
{
    public class EvaluationToTextConverter : System.Windows.Freezable,IValueConverter
    {
        public EvaluationToTextConverter()
        {
            Lang =ZalraNiaSettings.Lang;

        }
        #region Properties

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(
            "Lang", typeof(LangProvider), typeof(EvaluationToTextConverter),
            new UIPropertyMetadata(null));


        public LangProvider Lang
        {
            get { return (LangProvider)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }


        protected override Freezable CreateInstanceCore()
        {
            return new EvaluationToTextConverter();
        }

        /// <summary>
        /// These texts and brushes are plain properties, normally set where the converter is
        /// declared.
        /// </summary>
        public string PassedText { get; set; }
        public SolidColorBrush PassedTextColor { get; set; }
        public string FailedText { get; set; }
        public SolidColorBrush FailedTextColor { get; set; }
        #region IValueConverter Members

       
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a direct cast, so the bound value must be an Evaluation.
            Evaluation result = (Evaluation)value;
            SolidColorBrush tempColor;
            string tempText;

            if (result == Evaluation.PASS)
            {
                tempColor = PassedTextColor;
                tempText = PassedText;

            }
            else if (result == Evaluation.FAIL)
            {
                tempColor = FailedTextColor;
                tempText = FailedText;

            }
            else
            {
                // Evaluations other than PASS and FAIL use the passed brush with empty text.
                tempColor = PassedTextColor;
                tempText = string.Empty;

            }
            string str=(string)parameter;

          
            if (str == "Foreground")
                return tempColor;
            // For example, FAIL with Lang set returns Lang.ReadValue("DefaultValues", "FAIL")
            // rather than FailedText.
            if(Lang!=null)
                return Lang.ReadValue("DefaultValues",result.ToString());

            return tempText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
#endregion
