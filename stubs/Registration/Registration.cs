// Stand-in for the maker's licence component "Registration" (a licence server check), which can't
// be had. The licence server always refuses: the program stays in demo mode (IsDemo is true) and
// no licensee data exists.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace ZalraNia
{
    public static class Registration
    {
        private static int _productId;

        /// <summary>Always true: no key is ever accepted.</summary>
        public static bool IsDemo { get; private set; } = true;

        public static string UserName { get; private set; } = string.Empty;
        public static string Mail { get; private set; } = string.Empty;
        public static string PhoneNumber { get; private set; } = string.Empty;
        public static string Address { get; private set; } = string.Empty;

        /// <summary>
        /// Asks for the licence of the given product; the stand-in's server refuses it, so the
        /// demo state and the empty licensee stay.
        /// </summary>
        public static void Initialise(int productId, bool silent, string language)
        {
            _productId = productId;
            IsDemo = true;
            UserName = Mail = PhoneNumber = Address = string.Empty;
        }

        /// <summary>
        /// Fills the format: %1% the product name, %2% its version, %3% the licence state
        /// ("DEMO" while unregistered, else the licensee).
        /// </summary>
        public static string CheckRegisterData(string format, bool withState)
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AssemblyProductAttribute product = program.GetCustomAttribute<AssemblyProductAttribute>();
            string name = product != null ? product.Product : program.GetName().Name;
            return format.Replace("%1%", name)
                .Replace("%2%", program.GetName().Version.ToString(3))
                .Replace("%3%", IsDemo ? "DEMO" : UserName);
        }

        /// <summary>
        /// Asks for a licence key and tells the user the licence server refused it.
        /// </summary>
        public static void ShowRegistrationForm()
        {
            TextBox key = new TextBox() { Margin = new Thickness(0, 4, 0, 8) };
            Button register = new Button() { Content = "Register", IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(12, 2, 12, 2) };
            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock() { Text = "Licence key:" });
            panel.Children.Add(key);
            panel.Children.Add(register);
            Window form = new Window()
            {
                Title = "Registration",
                Content = panel,
                Width = 360,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current != null ? Application.Current.MainWindow : null
            };
            register.Click += (s, e) =>
            {
                MessageBox.Show(form, "The licence server refused the key for product " + _productId + ". The program stays in demo mode.",
                    "Registration", MessageBoxButton.OK, MessageBoxImage.Warning);
                form.Close();
            };
            form.ShowDialog();
        }
    }
}
