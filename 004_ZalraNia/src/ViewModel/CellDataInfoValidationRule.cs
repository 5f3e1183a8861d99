/*
 * Shows a localized warning when a TreeValue keyed "Id" holds more than 14 characters, yet always
 * returns a valid result, so the edit is never rejected. The value must be a BindingExpression
 * over a TreeValue.
 */
namespace ZalraNia.ViewModel
{

    using ZalraNia.Model.SettingsProvider;
    using System.Globalization;
    using System.Windows.Controls;

    public class CellDataInfoValidationRule : ValidationRule
    {


        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var val = (value as System.Windows.Data.BindingExpression).DataItem as Model.Structure.TreeValue;
            if (val.Key == "Id" && val.Value.Length > 14)
            {
                System.Windows.Forms.MessageBox.Show(ZalraNiaSettings.Lang.ReadValue("ShortNameValidation"), ZalraNiaSettings.Lang.ReadValue("Warning"));
            }
            return ValidationResult.ValidResult;
        }

    }
}
