/*
 * Finds the machine-wide and per-user application data folders, copies seed files into them
 * without replacing existing ones, and gives accounts full control over the copied files. The two
 * directory properties supply a base path ending in a backslash, and the Create methods append
 * relative names to it. CopyFolderRecursively mirrors a whole folder tree.
 * CanUseThisDirectoryToSaveUserProjectFile refuses paths under Program Files or the system folder.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;

class ApplicationDataAndAccesInSystem
{

    internal static void SetFileAttributes(string plik)
    {
        // A missing file, or an OS major version below 6, makes the method return without changing
        // anything.
        if (!File.Exists(plik)) return;
        Version OsVersion = Environment.OSVersion.Version;

        if (OsVersion.Major < 6) return;
        FileInfo dInfo = new FileInfo(plik);
        FileSecurity dSecurity = dInfo.GetAccessControl();
        // Only inherited rules are read (includeExplicit false), with identities given as
        // NTAccount names. For each one, an explicit FullControl Allow rule is added for the same
        // account, so every account that inherits any access ends up with full control.
        AuthorizationRuleCollection rules = dSecurity.GetAccessRules(false, true, Type.GetType("System.Security.Principal.NTAccount"));
        string identityReference;
        foreach (AuthorizationRule rule in rules)
        {
            identityReference = rule.IdentityReference.Value.ToString();
            dSecurity.AddAccessRule(new FileSystemAccessRule(identityReference, FileSystemRights.FullControl, AccessControlType.Allow));
        }
        // The ACL on disk changes only at this call; until then the added rules exist only in
        // dSecurity.
        dInfo.SetAccessControl(dSecurity);

    }

    internal static void SetDirectoryAttributes(string directory)
    {
        if (!Directory.Exists(directory)) return;
        Version OsVersion = Environment.OSVersion.Version;

        if (OsVersion.Major < 6) return;

        DirectoryInfo dInfo = new DirectoryInfo(directory);
        DirectorySecurity dSecurity = dInfo.GetAccessControl();
        AuthorizationRuleCollection rules = dSecurity.GetAccessRules(false, true, Type.GetType("System.Security.Principal.NTAccount"));
        string identityReference;
        foreach (AuthorizationRule rule in rules)
        {
            identityReference = rule.IdentityReference.Value.ToString();
            dSecurity.AddAccessRule(new FileSystemAccessRule(identityReference, FileSystemRights.FullControl, AccessControlType.Allow));
        }

        dInfo.SetAccessControl(dSecurity);
    }

    internal static string CurrentPublicDataDirectory
    {
        get
        {
            // Moves one level up from CommonAppDataPath and makes sure the result ends in a
            // backslash. For example, C:\ProgramData\A\B\1.0 becomes C:\ProgramData\A\B\.
            string dir = Path.GetFullPath(Application.CommonAppDataPath + @"\..\");

            if (!dir.EndsWith("\\"))
            {
                dir += "\\";
            }

            return dir;
        }

    }

    /// <summary>
    /// Returns the full path of DirectoryName under the public data directory, creating the folder
    /// first if it is absent.
    /// </summary>
    internal static string CreatePublicDirectory(string DirectoryName)
    {
        string dir = null;

        if (!Directory.Exists(CurrentPublicDataDirectory + DirectoryName))
        {
            Directory.CreateDirectory(CurrentPublicDataDirectory + DirectoryName);
            dir = CurrentPublicDataDirectory + DirectoryName;

        }
        else
        {
            dir = CurrentPublicDataDirectory + DirectoryName;
        }
        return dir;
    }

    public static void CopyFolderRecursively(string sourceFolder, string destFolder)
    {
        if (!Directory.Exists(destFolder))
        {
            Directory.CreateDirectory(destFolder);
        }

        // File.Copy does not overwrite, so a file already in destFolder throws and stops the copy
        // partway.
        foreach (string file in Directory.GetFiles(sourceFolder))
        {
            string dest = Path.Combine(destFolder, Path.GetFileName(file));
            File.Copy(file, dest);
        }

        foreach (string folder in Directory.GetDirectories(sourceFolder))
        {
            string dest = Path.Combine(destFolder, Path.GetFileName(folder));
            CopyFolderRecursively(folder, dest);
        }
    }

    internal static string CreatePublicDataFile(string sourceFile, string destinationFile)
    {
        string dir = CurrentPublicDataDirectory;

        // Copies only when the destination is absent and the source exists. The return value is
        // the base directory, not the file path.
        if (!File.Exists(dir + destinationFile) && File.Exists(sourceFile))
        {
            if (!Directory.Exists(Path.GetDirectoryName(dir + destinationFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dir + destinationFile));
                SetFileAttributes(Path.GetDirectoryName(dir + destinationFile));
            }
            File.Copy(sourceFile, dir + destinationFile);

            SetFileAttributes(dir + destinationFile);
        }

        return dir;
    }

    internal static string CurrentUserDataDirectory
    {
        get
        {
            string dir = Path.GetFullPath(Application.LocalUserAppDataPath + @"\..\");

            if (!dir.EndsWith("\\"))
            {
                dir += "\\";
            }

            return dir;
        }
    }

    internal static string CreateCurrentUserDataFile(string sourceFile, string destinationFile)
    {
        string dir = CurrentUserDataDirectory;

        // Unlike CreatePublicDataFile, this creates no parent folder, so any subfolder in
        // destinationFile must already exist.
        if (!File.Exists(dir + destinationFile) && File.Exists(sourceFile))
        {
            File.Copy(sourceFile, dir + destinationFile);
            SetFileAttributes(dir + destinationFile);
        }

        return dir;
    }

    internal static bool CanUseThisDirectoryToSaveUserProjectFile(string userDirectory)
    {
        if (String.IsNullOrEmpty(userDirectory))
        {
            return false;
        }

        // Uses a plain prefix test, so any path that begins with the Program Files or system
        // folder path is refused; a null or empty path is refused before that.
        string specialFolders = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        if (userDirectory.StartsWith(specialFolders))
        {
            return false;
        }
        specialFolders = Environment.GetFolderPath(Environment.SpecialFolder.System);
        if (userDirectory.StartsWith(specialFolders))
        {
            return false;
        }
        return true;
    }




}
