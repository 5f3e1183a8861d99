/*
 * Reads translated strings from an XML language file, where a value is the first attribute of the
 * element at /Settings/Section/Node or /Settings/Section. The factory builds an instance from the
 * folder named in the Lang setting, and the public constructor takes a file path directly. Every
 * lookup takes one static lock, so reads through different instances never run at the same time.
 */
using System;
using System.Xml;

namespace ZalraNia.Helpers.Tools
{
    public class LangProvider
    {

        string _langPath;
        private XmlDocument _langDoc;
        private string _currentLang;
        private static object _syncRoot = new object();

        public static LangProvider CreateLangProvider()
        {
            return new LangProvider();
        }

        /// <summary>
        /// Failures here are only logged. If the file does not load, the document has no root, and
        /// each ReadValue call then throws internally and returns its input key.
        /// </summary>
        private LangProvider()
        {
            try
            {
                _langDoc = new XmlDocument();
                _langDoc.XmlResolver = null;

                _langDoc.Load(Properties.Settings.Default.Lang + "\\Lang.xml");
                _langPath = Properties.Settings.Default.Lang + "\\Lang.xml";
                // The language code is the last two characters of the setting, so a folder ending
                // in pl gives pl. A setting shorter than two characters throws here, which is
                // logged and leaves the code null.
                _currentLang = Properties.Settings.Default.Lang.Substring(Properties.Settings.Default.Lang.Length - 2, 2);
            }
            catch (Exception Ex)
            {
                Logger.LogError(Ex);
            }
        }

        /// <summary>
        /// Unlike the factory path, load errors reach the caller here. The language code comes from
        /// the file's own Lang/Lang entry.
        /// </summary>
        public LangProvider(string LangPath)
        {
            _langDoc = new XmlDocument();
            _langDoc.XmlResolver = null;

            _langDoc.Load(LangPath);
            _langPath = LangPath;
            _currentLang = ReadValue("Lang", "Lang");
        }

        public string CurrentLang
        {
            get
            {
                return _currentLang;
            }
            set
            {
                // Changing the code does not reload the document, so lookups keep using the file
                // already loaded.
                _currentLang = value;
            }
        }

        public string ReadValue(string Section, string Node)
        {
            lock (_syncRoot)
            {
                try
                {
                    // Dots, spaces, slashes and braces are stripped so each key forms a single
                    // path step. For example, Main Window with Title.Text becomes
                    // /Settings/MainWindow/TitleText.
                    Section = Section.Replace(".", "").Replace(" ", "").Replace("/", "").Replace("{", "").Replace("}", "");
                    string node = Node.Replace(".", "").Replace(" ", "").Replace("/", "").Replace("{", "").Replace("}", "");

                    XmlNode myNode = _langDoc.DocumentElement.SelectSingleNode("/Settings/" + Section + "/" + node);
                    if (myNode != null && myNode.Attributes != null && myNode.Attributes.Count > 0)
                    {
                        string retVal = myNode.Attributes[0].Value;
                        myNode = null;
                        return retVal;
                    }
                    else
                        return string.Empty;
                }
                catch (Exception)
                {
                    // Returns the caller's key as passed, not the stripped copy, so a failed
                    // lookup shows the raw key. A missing element, or one without attributes,
                    // gives an empty string instead.
                    return Node;
                }
            }
        }


        public string ReadValue(string Section)
        {
            lock (_syncRoot)
            {
                try
                {
                    string section = Section.Replace(".", "").Replace(" ", "").Replace("/", "").Replace("{", "").Replace("}", "");

                    XmlNode myNode = _langDoc.DocumentElement.SelectSingleNode("/Settings/" + section);
                    if (myNode != null && myNode.Attributes != null && myNode.Attributes.Count > 0)
                    {
                        string retVal = myNode.Attributes[0].Value;
                        myNode = null;
                        return retVal;
                    }
                    else
                        return string.Empty;
                }
                catch (Exception)
                {
                    return Section;
                }
            }
        }

    }
}
