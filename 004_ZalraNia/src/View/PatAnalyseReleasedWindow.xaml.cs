/*
 * Shows a WPF window announcing the PAT analysis feature, with every caption read from the
 * language resource and Label7 hidden when its text is empty. Two hyperlinks open web pages in the
 * default browser: one page is chosen by the language code, and the other takes the code as a
 * query parameter. A checkbox sets a flag that the close button reads to store a setting turning
 * the message off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.View
{
    /// <summary>
    /// Interaction logic for PatAnalyseReleasedWindow.xaml
    /// </summary>
    public partial class PatAnalyseReleasedWindow : Window
    {
        /// <summary>
        /// Settings database context supplied by the caller; it is used only when closing with the
        /// checkbox ticked.
        /// </summary>
        ZalraNia.Model.SettingsProvider.SettingsDBContext _context;
        /// <summary>
        /// Toggled by the Label10 checkbox handlers and read once in Button_Click.
        /// </summary>
        bool hideMessage;
        public PatAnalyseReleasedWindow(ZalraNia.Model.SettingsProvider.SettingsDBContext context)
        {
            this.InitializeComponent();

            _context = context;

            Label0.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label0");
            // Label1 and Label5 each join two resource strings with a single space.
            Label1.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label1") + " " + ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label2");
            Label3.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label3");
            Label4.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label4");
            Label5.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label5") + " " + ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label6");
            Label55.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label55");
            Label7.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label7");
            // An empty translation collapses the label, so it also gives up its layout space.
            if (string.IsNullOrEmpty(Label7.Content.ToString()))
                Label7.Visibility = System.Windows.Visibility.Collapsed;
            Label8.Text = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label8");
            Label9.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label9");
            Label10.Content = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label10");
            Label11.Text = ZalraNiaSettings.Lang.ReadValue("PatAnalayseReleased", "Label11");

            // Starts false, so the message is only suppressed after the user ticks the checkbox.
            hideMessage = false;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lang = ZalraNiaSettings.Lang.ReadValue("Lang", "Lang");

                // Only "PL" or "pl" selects the Polish page; any other code, such as "Pl" or "EN",
                // opens the English page.
                if (lang.Equals("PL") || lang.Equals("pl"))
                {
                    System.Diagnostics.Process.Start("https://www.meter-vendor.example/pl/produkt/pat-analiza");
                }
                else
                {
                    System.Diagnostics.Process.Start("https://www.meter-vendor.example/en/product/pat-analiza/");
                }
            }
            catch (Exception ex)
            {
                // A failure to start the browser is logged, and the window stays open.
                Logger.LogError(ex);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If the box is unticked, settings are left untouched; otherwise the new row is saved
            // before the window closes.
            if(hideMessage)
            {

            
                var newSetting = new ZalraNia.Model.Structure.Settings.Setting
                {
                    Key = "DisplayPatAnalizaMessage",
                    Value = "False",
                };
               _context.Settings.Add(newSetting);
               _context.SaveChanges();
            }
            Close();
        }

        private void Label10_Checked(object sender, RoutedEventArgs e)
        {
            hideMessage = true;
        }

        private void Label10_Unchecked(object sender, RoutedEventArgs e)
        {
            hideMessage = false;
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                string lang = ZalraNiaSettings.Lang.ReadValue("Lang", "Lang");  
                
                // The code is lowercased, so "PL" is sent as lang=pl.
                System.Diagnostics.Process.Start("http://help-portal.example/home/help?lang=" + lang.ToLower());
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

        }
    }
}
