/*
 * Reads value strings of the form number, optional prefix name, unit name, splitting them into a
 * decimal value, an EnumUnit and an EnumPrefix, and rescales values between prefixes. Every parser
 * first runs NormaliseString, which strips spaces, brackets and percent signs and makes both '.'
 * and ',' the current culture's decimal separator. Unit and prefix names are matched as string
 * suffixes in the order Enum.GetValues returns them, so the first enum member whose name ends the
 * string wins. Conversions treat each prefix's integer value as a power-of-ten exponent and scale
 * by 10^(old − new).
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MarkPrinter
{
    public class BraroraUnit
    {
        #region Unity to parse

        /// <summary>
        /// Case-sensitive name lookup; a name not in EnumUnit makes Enum.Parse throw
        /// ArgumentException.
        /// </summary>
        internal static EnumUnit ParseUnit(string unit)
        {
            if (string.IsNullOrEmpty(unit))
                return EnumUnit.NaN;

            object wynik = Enum.Parse(typeof(EnumUnit), unit);
            if (wynik != null)
                return (EnumUnit)wynik;

            return EnumUnit.NaN;
        }

        /// <summary>
        /// Matches against the raw string without normalising it, so trailing spaces or brackets
        /// prevent a match.
        /// </summary>
        internal static EnumUnit ParseUnitFromValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return EnumUnit.NaN;
            foreach (EnumUnit unit in Enum.GetValues(typeof(EnumUnit)))
            {
                if (value.EndsWith(unit.ToString()))
                    return unit;
            }
            return EnumUnit.NaN;
        }

        internal static string ParseUnitFromValueString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            // Percent is checked before the enum names and returned as text, because it is not an
            // EnumUnit name.
            if (value.EndsWith("%"))
                return "%";
            foreach (EnumUnit unit in Enum.GetValues(typeof(EnumUnit)))
            {
                if (value.EndsWith(unit.ToString()))
                    return unit.ToString();
            }
            return string.Empty;
        }

        #endregion Unity to parse

        #region Prefix

        internal static EnumPrefix ParsePrefix(string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
                return EnumPrefix.NaN;

            object wynik = Enum.Parse(typeof(EnumPrefix), prefix);
            if (wynik != null)
                return (EnumPrefix)wynik;

            return EnumPrefix.NaN;
        }

        internal static EnumPrefix ParsePrefixFromValue(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                    return EnumPrefix.NaN;
                value = NormaliseString(value);               

                if (value.Length > 1)
                {
                    object wynik = null;
                    // Assumes the unit is a single final character, so the prefix is the character
                    // before it: in "12ab" it examines 'a'. A digit there means there is no
                    // prefix, and a character that is not an EnumPrefix name throws and becomes
                    // NaN.
                    char znak = value[value.Length - 2];
                    if (Char.IsDigit(znak))
                        wynik = EnumPrefix.NaN;
                    else
                        wynik = Enum.Parse(typeof(EnumPrefix), znak.ToString());
                        
                    if (wynik != null)
                        return (EnumPrefix)wynik;
                }
                return EnumPrefix.NaN;
            }
            catch
            {
                return EnumPrefix.NaN;
            }
        }

        /// <summary>
        /// '.' and ',' both become the culture's currency decimal separator, so decimal.TryParse
        /// under the current culture reads either.
        /// </summary>
        private static string NormaliseString(string tekst)
        {
            return tekst.Replace(" ", null)
                    .Replace("[", null)
                    .Replace("(", null)
                    .Replace("]", null)
                    .Replace(")", null)
                    .Replace("%", null)
                    .Replace('Ω', 'Ω')
                    .Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)
                    .Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        }      

        #endregion Prefix

        #region Parse Double

        /// <summary>
        /// A unit name is required: without one, this returns false and leaves value at 0. The
        /// prefix is optional, and the number is whatever remains after the suffixes are removed.
        /// </summary>
        internal static bool TryParse(string valueString, out decimal value, out EnumUnit unit, out EnumPrefix prefix)
        {
            value = 0;
            unit = EnumUnit.NaN;
            prefix = EnumPrefix.NaN;

            if (string.IsNullOrEmpty(valueString))
                return false;

            valueString = NormaliseString(valueString);

            // odczytaj jednostkę
            bool wynik = false;
            foreach (EnumUnit jednostka in Enum.GetValues(typeof(EnumUnit)))
            {
                if (valueString.EndsWith(jednostka.ToString()))
                {
                    unit = jednostka;
                    valueString = valueString.Remove(valueString.Length - jednostka.ToString().Length);
                    wynik = true;
                    break;
                }
            }
            if (wynik)
            {
                // odczytaj przedrostek
                foreach (EnumPrefix przedrostek in Enum.GetValues(typeof(EnumPrefix)))
                {
                    // The prefix is searched for only after the unit has been removed, so it must
                    // sit directly before the unit.
                    if (valueString.EndsWith(przedrostek.ToString()))
                    {
                        prefix = przedrostek;
                        valueString = valueString.Remove(valueString.Length - przedrostek.ToString().Length);
                        wynik = true;
                        break;
                    }
                }
            }

            if (wynik)
                wynik = decimal.TryParse(valueString, out value);

            return wynik;
        }

        internal static string ConvertString(string valueString, EnumPrefix newPrefix, string formatString, string defaultValue)
        {
            EnumPrefix oldPrefix;
            EnumUnit unit;
            decimal value;

            if (TryParse(valueString, out value, out unit, out oldPrefix))
            {
                if (string.IsNullOrEmpty(formatString))
                    formatString = "0.##";

                // If the old prefix's value is 0 and the new one is 3, the factor is 10^−3, so
                // 1500 becomes 1.5. The default "0.##" format then writes "1.5 " followed by the
                // new prefix name and the unit name.
                value = Convert.ToDecimal(((double)value) * Math.Pow(10, (int)oldPrefix - (int)newPrefix));

                valueString = value.ToString(formatString) + " ";
                if (newPrefix != EnumPrefix.NaN)
                    valueString += newPrefix.ToString();
                valueString += unit.ToString();

                return valueString;
            }
            // Returned unchanged whenever parsing fails, including on a null or empty string.
            return defaultValue;
        }


        internal static decimal ConvertFromTo(decimal value, EnumPrefix oldPrefix, EnumPrefix newPrefix)
        {
            // Same scaling as ConvertString, but applied to an already parsed decimal; a
            // difference of 3 multiplies by 1000.
            value *= Convert.ToDecimal(Math.Pow(10, (int)oldPrefix - (int)newPrefix));
            return value;
        }

        internal static string ConvertFromTo(decimal value, EnumPrefix oldPrefix, EnumPrefix newPrefix, string formatString)
        {
            value *= Convert.ToDecimal(Math.Pow(10, (int)oldPrefix - (int)newPrefix));
            return value.ToString(formatString);
        }

        internal static decimal ConvertFromTo(decimal value, EnumPrefix oldPrefix, EnumPrefix newPrefix,int decimalPlace)
        {
            value = Convert.ToDecimal(((double)value) * Math.Pow(10, (int)oldPrefix - (int)newPrefix));
            // Midpoints round away from zero, so 2.345 at two places gives 2.35 rather than 2.34.
            return Decimal.Round(value, decimalPlace, MidpointRounding.AwayFromZero);
        }

        #endregion Parse Double

        /// <summary>
        /// Double wrapper over the decimal overload; sets NaN when parsing fails.
        /// </summary>
        internal static bool ParseToDefaultUnit(string valueString, out double wynik)
        {
            decimal result;
            if (ParseToDefaultUnit(valueString, out result))
            {
                wynik = Convert.ToDouble(result);
                return true;
            }
            wynik = double.NaN;
            return false;
        }

        /// <summary>
        /// Unlike TryParse, both the unit and the prefix are optional here. The number is scaled
        /// into the unprefixed unit by 10^(prefix value).
        /// </summary>
        internal static bool ParseToDefaultUnit(string valueString, out decimal wynik)
        {
            valueString = NormaliseString(valueString);
            foreach (EnumUnit jednostka in Enum.GetValues(typeof(EnumUnit)))
            {
                if (valueString.EndsWith(jednostka.ToString()))
                {
                    valueString = valueString.Remove(valueString.Length - jednostka.ToString().Length);
                    break;
                }
            }

            EnumPrefix prefix = EnumPrefix.NaN;
            foreach (EnumPrefix przedrostek in Enum.GetValues(typeof(EnumPrefix)))
            {
                if (valueString.EndsWith(przedrostek.ToString()))
                {
                    prefix = przedrostek;
                    valueString = valueString.Remove(valueString.Length - przedrostek.ToString().Length);
                    break;
                }
            }
            // Leading '>' characters are dropped so that a bound written as ">5" still parses as
            // 5.
            valueString = valueString.TrimStart(new char[] { '>' });
            if (decimal.TryParse(valueString, out wynik))
            {
                // When no prefix name ends the string, the exponent is the integer value of
                // EnumPrefix.NaN.
                wynik = Convert.ToDecimal(((double)wynik) * Math.Pow(10, (int)prefix));
                return true;
            }
            return false;
        }
    }
}
