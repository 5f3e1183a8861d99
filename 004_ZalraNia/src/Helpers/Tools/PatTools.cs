using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using ZalraNia.Properties;

namespace ZalraNia.Helpers.Tools
{
    /// <summary>
    /// Small program-wide tools: stored credential encoding, file names, random names, the
    /// schedule's print document and the update download.
    /// </summary>
    public static class PatTools
    {
        private const string EncodeKey = "ZalraNia";
        private const string RandomChars = "abcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random _random = new Random();

        /// <summary>
        /// Encodes a login, password or mail password for storing; Decode gives the text back.
        /// </summary>
        public static string Encode(this string text)
        {
            if (text == null)
                return null;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte)EncodeKey[i % EncodeKey.Length];
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Gives back the text Encode stored. A value that was never encoded (not Base64) is
        /// returned as it is.
        /// </summary>
        public static string Decode(this string text)
        {
            if (text == null)
                return null;
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return text;
            }
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte)EncodeKey[i % EncodeKey.Length];
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Makes a text usable as a file name: characters Windows doesn't allow in one become '_'.
        /// </summary>
        public static string PreparePath(this string text)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Union("\\/:*?\"<>|").ToArray();
            StringBuilder builder = new StringBuilder(text);
            for (int i = 0; i < builder.Length; i++)
            {
                if (invalid.Contains(builder[i]))
                    builder[i] = '_';
            }
            return builder.ToString().Trim();
        }

        /// <summary>
        /// A random name of the given length made of lower-case letters and digits.
        /// </summary>
        public static string RandomString(int length)
        {
            char[] chars = new char[length];
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                    chars[i] = RandomChars[_random.Next(RandomChars.Length)];
            }
            return new string(chars);
        }

        /// <summary>
        /// Lays the controls one under another on A4 pages (96 dpi, 1.27 cm margins), starting a
        /// new page when the next control doesn't fit.
        /// </summary>
        public static FixedDocument CreateDocumentFromXamlControl(List<Control> controls)
        {
            Size pageSize = new Size(793.7, 1122.5);
            double margin = 48;
            double width = pageSize.Width - 2 * margin;

            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = pageSize;
            document.PrintTicket = new System.Printing.PrintTicket()
            {
                PageMediaSize = new System.Printing.PageMediaSize(System.Printing.PageMediaSizeName.ISOA4, pageSize.Width, pageSize.Height),
                PageOrientation = System.Printing.PageOrientation.Portrait
            };

            FixedPage page = null;
            double top = 0;
            foreach (Control control in controls)
            {
                control.Width = width;
                control.Measure(new Size(width, double.PositiveInfinity));
                double height = control.DesiredSize.Height;
                if (page == null || (top + height > pageSize.Height - margin && top > margin))
                {
                    page = AddPage(document, pageSize);
                    top = margin;
                }
                FixedPage.SetLeft(control, margin);
                FixedPage.SetTop(control, top);
                page.Children.Add(control);
                top += height;
            }
            foreach (PageContent content in document.Pages)
            {
                content.Child.Measure(pageSize);
                content.Child.Arrange(new Rect(pageSize));
                content.Child.UpdateLayout();
            }
            return document;
        }

        private static FixedPage AddPage(FixedDocument document, Size pageSize)
        {
            FixedPage page = new FixedPage() { Width = pageSize.Width, Height = pageSize.Height };
            PageContent content = new PageContent();
            ((IAddChild)content).AddChild(page);
            document.Pages.Add(content);
            return page;
        }

        /// <summary>
        /// Looks in the update folder (Settings.UpdateServer: a folder path or an http address)
        /// for "version.txt" (first line the version, second line the installer's file name).
        /// When that version is newer than this program, the installer is downloaded into the
        /// temporary folder, reporting progress in percent, and its path is handed on.
        /// Returns false when no folder is set or no newer version is there.
        /// </summary>
        public static bool HasUpdate(Action<double> progress, Action<string> downloadedFile)
        {
            string server = Settings.Default.UpdateServer;
            if (string.IsNullOrEmpty(server))
                return false;
            Uri folder = new Uri(server.TrimEnd('/', '\\') + "/");
            using (WebClient client = new WebClient())
            {
                string[] manifest = client.DownloadString(new Uri(folder, "version.txt"))
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Version available = new Version(manifest[0].Trim());
                if (available <= Assembly.GetExecutingAssembly().GetName().Version)
                    return false;

                string installer = manifest[1].Trim();
                string target = Path.Combine(Path.GetTempPath(), Path.GetFileName(installer));
                client.DownloadProgressChanged += (s, e) => progress(e.ProgressPercentage);
                client.DownloadFileTaskAsync(new Uri(folder, installer), target).Wait();
                progress(100);
                downloadedFile(target);
                return true;
            }
        }
    }
}
