using System;
using System.Windows;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia
{
    /// <summary>
    /// The program: main window holder, instance type and start.
    /// </summary>
    public partial class App : Application
    {
        public enum SoftwareInstance
        {
            Unknown,
            BRIDAVIKService,
            APLUS,
            GTXService
        }

        private static Window _patMainWindow;
        private static SoftwareInstance _instance = SoftwareInstance.Unknown;

        public static Window PatMainWindow
        {
            get { return _patMainWindow; }
        }

        public static SoftwareInstance Instance
        {
            get { return _instance; }
        }

        public static void SetMainWindow(Window window)
        {
            _patMainWindow = window;
        }

        public static void SetInstanceType(SoftwareInstance instance)
        {
            _instance = instance;
        }

        /// <summary>
        /// The first start (no language chosen yet) opens the setup window, which swaps in the
        /// main window itself: until then the program ends with its last window. Otherwise the
        /// main window opens and the program ends with it.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (ZalraNiaSettings.IsFirstStart())
            {
                ShutdownMode = ShutdownMode.OnLastWindowClose;
                StartupUri = new Uri("View/FirstStartWindow.xaml", UriKind.Relative);
            }
            else
            {
                ShutdownMode = ShutdownMode.OnMainWindowClose;
                StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
            }
        }
    }
}
