namespace Pomocnicze
{
    /// <summary>
    /// Rozszerzenia tekstu: odczyt liczby całkowitej i wartości logicznej kulturą niezmienną.
    /// </summary>
    internal static class StringExtensions
    {
        internal static int toInt(this string text, int defaultValue)
        {
            return PAT815.Pomocnicze.tryParse.toInt(text, defaultValue);
        }

        internal static bool toBool(this string text, bool defaultValue)
        {
            return PAT815.Pomocnicze.tryParse.toBool(text, defaultValue);
        }
    }
}
