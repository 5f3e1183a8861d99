/*
 * Appends error and info entries to zalraNia.log in the application data folder. Each call
 * resolves the folder on the calling thread, then starts a new thread that takes a static lock and
 * appends one entry, so callers do not wait on the disk. Entries from concurrent calls are written
 * one at a time, but not necessarily in call order. When the class is first used, the log is
 * emptied if it has grown past 1,000,000 bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.Helpers.Tools
{
    public class Logger
    {
        private static readonly object _syncRoot;

        static Logger()
        {
            _syncRoot = new object();
            try
            {
                FileInfo log = new FileInfo(ZalraNiaSettings.GetDataLocalizationPath() + "zalraNia.log");
                // Checked only once, when the type initialises, so a log that grows past the limit
                // during a run is trimmed at a later start. Errors here are ignored so logging can
                // still work.
                if (log.Exists && log.Length > 1000000L)
                {
                    File.WriteAllText(ZalraNiaSettings.GetDataLocalizationPath() + "zalraNia.log", string.Empty);
                }
            }
            catch (Exception)
            { }
        }

        public static void LogError(Exception e)
        {
            // Resolved before the thread starts, so the path lookup and anything it triggers run
            // on the caller's thread.
            string PathToLog = ZalraNiaSettings.GetDataLocalizationPath();
            System.Text.StringBuilder content = new StringBuilder();



            Thread trdLogger = new Thread(new ThreadStart(() =>
            {
                // The static lock keeps entries written from separate threads from interleaving
                // inside the file.
                lock (_syncRoot)
                {
                    // Any write failure, such as a locked file, drops the entry silently.
                    try
                    {
                        using (StreamWriter sw = File.AppendText(PathToLog + "zalraNia.log"))
                        {
                            content.AppendLine("= = = ERROR = = =");
                            content.AppendLine(DateTime.Now.ToString());
                            content.AppendLine(e.GetType().ToString() + "\n");
                            content.AppendLine(e.Message + "\n");
                            content.AppendLine(e.StackTrace + "\n");

                            // Only one level of inner exception is written; deeper ones are left
                            // out.
                            if (e.InnerException != null)
                            {
                                content.AppendLine("\n= = = ======InnerException====== = = =");
                                content.Append(e.InnerException.GetType().ToString() + "\n");
                                content.Append(e.InnerException.Message + "\n");
                                content.Append(e.InnerException.StackTrace + "\n");
                                content.AppendLine("\n= = = ======End of InnerException====== = = =\n");
                            }
                            content.AppendLine("= = = END OF ERROR = = =\n");
                            sw.Write(content.ToString());
                        }

                    }
                    catch (Exception)
                    { }
                }
            }))
            {
                // The thread culture is fixed to en-US so DateTime.Now.ToString() gives the same
                // timestamp format whatever the machine's regional settings.
                CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US")
            };
            // The thread is not marked as background, so a pending write keeps the process alive
            // until it finishes.
            trdLogger.Start();
        }

        public static void LogInfo(string Info)
        {
            string PathToLog = ZalraNiaSettings.GetDataLocalizationPath();
            System.Text.StringBuilder content = new StringBuilder();

            Thread trdLogger = new Thread(new ThreadStart(() =>
            {
                lock (_syncRoot)
                {
                    try
                    {
                        using (StreamWriter sw = File.AppendText(PathToLog + "zalraNia.log"))
                        {
                            content.Append("= = = INFO = = =\n");
                            content.Append(DateTime.Now.ToString() + "\n");
                            content.Append(Info + "\n");

                            content.Append("\n= = = END OF INFO = = =\n");
                            sw.Write(content.ToString());
                        }
                    }
                    catch (Exception)
                    { }
                }
            }))
            {
                CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US")
            };
            trdLogger.Start();
        }
    }
}
