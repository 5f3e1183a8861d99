using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace PAT815.Pomocnicze
{
    /// <summary>
    /// Odczyt liczb i wartości logicznych zapisanych kulturą niezmienną; gdy tekst się nie
    /// parsuje, zwracana jest wartość domyślna.
    /// </summary>
    internal static class tryParse
    {
        internal static int toInt(string text, int defaultValue)
        {
            int wynik;
            // Integer style allows surrounding white space and a leading sign but no group
            // separators, so "1,000" falls back to the default.
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out wynik) ? wynik : defaultValue;
        }

        internal static float toFloat(string text, float defaultValue)
        {
            float wynik;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out wynik) ? wynik : defaultValue;
        }

        internal static decimal toDecimal(string text, decimal defaultValue)
        {
            decimal wynik;
            // Exponent is added to Number so "1E-3" parses as 0.001; with invariant culture ","
            // can only be a group separator.
            return decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out wynik) ? wynik : defaultValue;
        }

        internal static bool toBool(string text, bool defaultValue)
        {
            bool wynik;
            // Any integer is also read as a flag, after "true"/"false" (any case): "0" gives
            // false, "2" or "-1" give true.
            if (bool.TryParse(text, out wynik))
                return wynik;
            int liczba;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out liczba))
                return liczba != 0;
            return defaultValue;
        }
    }

    internal static class frameworkWinCE_Extends
    {
        /// <summary>
        /// Katalog programu zakończony separatorem.
        /// </summary>
        internal static string GetApplicationPath()
        {
            string katalog = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // GetDirectoryName drops the trailing separator except at a root, so the check stops a
            // root from ending up with two separators.
            return katalog.EndsWith(Path.DirectorySeparatorChar.ToString()) ? katalog : katalog + Path.DirectorySeparatorChar;
        }
    }
}
