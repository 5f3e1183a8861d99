using System;
using System.IO;

/// <summary>
/// Dziennik błędów: każdy wpis trafia na standardowe wyjście błędów i do pliku PATConfigurator.log
/// w katalogu tymczasowym.
/// </summary>
internal static class Logger
{
    private static readonly object blokada = new object();

    internal static string LogFile
    {
        get { return Path.Combine(Path.GetTempPath(), "PATConfigurator.log"); }
    }

    internal static void WriteError(string message)
    {
        string wpis = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERROR " + message;
        Console.Error.WriteLine(wpis);
        lock (blokada)
        {
            try
            {
                File.AppendAllText(LogFile, wpis + Environment.NewLine);
            }
            catch (IOException)
            { }
        }
    }
}
