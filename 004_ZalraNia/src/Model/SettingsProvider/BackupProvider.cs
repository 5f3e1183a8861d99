/*
 * Packs the application's data folder into a password-protected zip and restores such a zip back
 * into that folder, then restarts the application. CreateBackupFile adds the whole data folder
 * under a "Global" prefix using the shared password. LoadBackupFile works in a fixed order. It
 * checks that every entry name resolves inside the temp folder, extracts there, raises
 * RequestFreeResources, and copies three fixed subfolders over the live data. It then reloads user
 * settings and restarts the process.
 */
using System;
using System.Linq;
using Ionic.Zip;
using System.IO;
using System.Windows;
using System.Reflection;
using ZalraNia.Helpers.Tools;
using System.Diagnostics;

namespace ZalraNia.Model.SettingsProvider
{
    class BackupProvider
    {
        /// <summary>
        /// A single password is used both to write and to extract archives, so files made by
        /// CreateBackupFile open in LoadBackupFile.
        /// </summary>
        readonly string _zipPwd = "ZIP_PASSWORD_PLACEHOLDER";
        internal BackupProvider()
        { }
        /// <summary>
        /// Builds LocalApplicationData\&lt;company&gt;\&lt;settings folder&gt;\&lt;assembly
        /// version&gt;\ with a trailing backslash. The entry assembly must carry an
        /// AssemblyCompanyAttribute, since element [0] is read directly. The company folder must
        /// also exist, because GetLocalSettingsDirectoryName lists its subfolders.
        /// </summary>
        private string GetUserAppDataPath()
        {
            string path = string.Empty;
            Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
            Type attComp = typeof(System.Reflection.AssemblyCompanyAttribute);
            System.Reflection.AssemblyCompanyAttribute company = (System.Reflection.AssemblyCompanyAttribute)assembly.GetCustomAttributes(attComp, false)[0];
            path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path += "\\" + company.Company;
            if (!path.EndsWith("\\"))
                path += "\\";
            path += GetLocalSettingsDirectoryName(path);
            if (!path.EndsWith("\\"))
                path += "\\";
            path += assembly.GetName().Version.ToString();
            if (!path.EndsWith("\\"))
                path += "\\";
            return path;
        }

        /// <summary>
        /// Picks the first subfolder whose name contains "zalrania", ignoring case, and falls back
        /// to "ZalraNia\".
        /// </summary>
        private string GetLocalSettingsDirectoryName(string rootPath)
        {
            DirectoryInfo roor = new DirectoryInfo(rootPath);
            DirectoryInfo[] childs = roor.GetDirectories();
            foreach (var child in childs)
            {
                if (child.Name.ToLower().Contains("zalrania"))
                    return child.Name + "\\";
            }
            return "ZalraNia\\";
        }

        internal void CreateBackupFile(string FilePath)
        {

            using (ZipFile zip = new ZipFile())
            {
                // The password is set before AddDirectory so the entries added afterwards are
                // encrypted with it.
                zip.Password = _zipPwd;
                // Entries are stored under "Global", which is the folder LoadBackupFile expects to
                // find after extraction.
                zip.AddDirectory(ZalraNiaSettings.GetDataLocalizationPath(), "Global");

                string localSettingsFilePath = GetUserAppDataPath() + "user.config";

                zip.Save(FilePath);
            }
        }

        /// <summary>
        /// Copies only top-level files, overwriting existing ones, and applies
        /// ApplicationDataAndAccesInSystem.SetFileAttributes to each copy. OutputDirectory is
        /// joined by plain concatenation, so it must end with a backslash. DirectoryPath must exist
        /// or Directory.GetFiles throws.
        /// </summary>
        private void CopyFilesFromDirectory(string DirectoryPath, string OutputDirectory)
        {
            foreach (var file in Directory.GetFiles(DirectoryPath))
            {
                FileInfo fi = new FileInfo(file);

                File.Copy(file, OutputDirectory + fi.Name, true);
                ApplicationDataAndAccesInSystem.SetFileAttributes(OutputDirectory + fi.Name);
            }
        }

       
        /// <summary>
        /// Raised with a null sender after extraction and before any file is copied into the data
        /// folder.
        /// </summary>
        public event EventHandler RequestFreeResources;

        /// <summary>
        /// Resolves the entry against the base folder and checks that the full path still starts
        /// with it, ignoring case. With base C:\Temp\, "Global\a.db" gives C:\Temp\Global\a.db,
        /// which is inside, while "..\a.db" gives C:\a.db, which is outside. The separator appended
        /// to root keeps a sibling such as C:\TempX from matching.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            string root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        internal void LoadBackupFile(string FilePath)
        {
            using (ZipFile zip = ZipFile.Read(FilePath))
            {
                string tempPath = System.IO.Path.GetTempPath();
                if (!tempPath.EndsWith("\\"))
                    tempPath += "\\";

                // All names are checked before anything is deleted or extracted, so a rejected
                // archive leaves both the temp and data folders untouched.
                foreach (ZipEntry entry in zip)
                {
                    if (!IsInsideFolder(tempPath, entry.FileName))
                        throw new InvalidDataException("Backup archive contains an entry outside the extraction folder: " + entry.FileName);
                }

                // Removes the Global folder left by an earlier restore, so stale files are not
                // copied along with the new ones.
                if (Directory.Exists(tempPath + "Global\\"))
                    Directory.Delete(tempPath + "Global\\", true);

                zip.Password = _zipPwd;
                zip.ExtractAll(tempPath, ExtractExistingFileAction.OverwriteSilently);

                string outputPath = ZalraNiaSettings.GetDataLocalizationPath();
                if (RequestFreeResources != null)
                    RequestFreeResources(null, EventArgs.Empty);

                // The three folders are copied separately because CopyFilesFromDirectory does not
                // recurse. Each one must exist in the archive; otherwise GetFiles throws part way
                // through, after earlier files were already replaced.
                CopyFilesFromDirectory(tempPath + "Global\\", outputPath);
                CopyFilesFromDirectory(tempPath + "Global\\CustomerFiles\\", outputPath + "CustomerFiles\\");
                CopyFilesFromDirectory(tempPath + "Global\\Images\\", outputPath + "Images\\");

                // Reload re-reads the persisted user settings. When UpgradeRequired is set, values
                // from a previous version are migrated and the flag is saved as false.
                Properties.Settings.Default.Reload();
                if (Properties.Settings.Default.UpgradeRequired)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeRequired = false;
                    Properties.Settings.Default.Save();
                }
                // Shutdown is requested first, then a new instance of the executable is started
                // from ResourceAssembly's location.
                System.Windows.Application.Current.Shutdown(); ;
                Process.Start(Application.ResourceAssembly.Location);
            }
        }

    }
}
