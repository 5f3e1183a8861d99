/*
 * Converters for WPF bindings that turn bound values into display values: a composite format
 * string, a numeric difference, and a pass/fail label. All three work one way only, and
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalraNia.Helpers
{
    public class TypeWithCountConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is the format string and the bound values fill its placeholders. For
            // example, {0} ({1}) with Resistance and 3 gives Resistance (3). A null parameter
            // throws.
            return String.Format(parameter.ToString(), values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    class ValuesSubstractConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double val = System.Convert.ToDouble(value);
                double par = System.Convert.ToDouble(parameter);
                return val - par;
            }
            catch (Exception)
            {
                return value;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class VisualValueToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int val = -1;
            // Any value whose text parses as an integer is graded: 1 or more is PASS, and 0 or
            // below is FAIL, so the string 2 also becomes PASS. Other strings pass through
            // unchanged, and anything else yields null.
            if (value != null && int.TryParse(value.ToString(), out val))
            {
                if (val >= 1)
                {
                    return ZalraNia.Model.Evaluation.PASS.ToString();
                }
                else
                {
                    return ZalraNia.Model.Evaluation.FAIL.ToString();
                }
            }
            else if (value is string)
            {
                return value.ToString();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
