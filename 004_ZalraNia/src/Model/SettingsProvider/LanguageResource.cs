/*
 * Builds the list of selectable languages from the subdirectories of the application's Data
 * folder: each subdirectory becomes one LanguageResource, and that folder supplies its name, its
 * flag image path and its data path. IsChecked raises a change notification so that bound views
 * can follow which language is selected.
 */
using ZalraNia.ViewModel;
using System.Collections.Generic;
using System.IO;

namespace ZalraNia.Model.SettingsProvider
{
    public class LanguageResource : ObservableObject
    {
        private bool _isChecked;

        public LanguageResource()
        {
            IsChecked = false;
        }

        public static List<LanguageResource> GetAvailableLanguages()
        {
            // The path is the base directory plus "Data", with no separator added between them.
            List<string> dirsName = new List<string>(Directory.GetDirectories(System.AppDomain.CurrentDomain.BaseDirectory + @"Data"));
            List<LanguageResource> availableResource = new List<LanguageResource>();

            if (dirsName != null && dirsName.Count > 0)
            {
                foreach (var dirResourceLocalization in dirsName)
                {
                    LanguageResource resource = new LanguageResource();
                    // Keeps the text after the last backslash, so a directory ending in "\Data\en"
                    // gives "en".
                    resource.TwoIsoName = dirResourceLocalization.Substring(dirResourceLocalization.LastIndexOf(@"\") + 1);
                    // IndexOf finds the current element, so this is the same directory path with
                    // "\flag.png" appended.
                    resource.FlagPath = dirsName[dirsName.IndexOf(dirResourceLocalization)] + @"\flag.png";
                    resource.DataLocalization = dirsName[dirsName.IndexOf(dirResourceLocalization)];

                    availableResource.Add(resource);
                }
            }

            return availableResource;
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        public string TwoIsoName { get; set; }
        public string DataLocalization { get; set; }
        public string FlagPath { get; set; }
    }
}
