/*
 * Widens the Windows access control list of a file or a directory: each identity found in an
 * inherited rule on it also gets an explicit allow rule for full control, and the changed list is
 * written back. Both methods do nothing when the path does not exist or the OS major version is
 * below 6. Both log errors instead of throwing them. The directory method carries a per-thread
 * guard because logging can lead back into it.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace ZalraNia.Helpers.Tools
{
    class ApplicationDataAndAccesInSystem
    {

        internal static void SetFileAttributes(string FilePath)
        {
            try
            {
                if (!File.Exists(FilePath))
                    return;
                if (System.Environment.OSVersion.Version.Major >= 6)
                {
                    FileSecurity fSecurity = File.GetAccessControl(FilePath);
                    // Only inherited rules are read, because explicit ones are excluded. The
                    // identities granted full control are therefore those whose rights already
                    // come from a parent folder.
                    AuthorizationRuleCollection accessRules =
                       fSecurity.GetAccessRules(false, true, typeof(System.Security.Principal.NTAccount));
                    // This try spans the whole loop. The first rule that fails ends the loop, but
                    // rules added before it are still saved by the SetAccessControl call below.
                    try
                    {
                        foreach (AuthorizationRule rule in accessRules)
                        {
                            string computernameAccount = rule.IdentityReference.Value.ToString();
                            fSecurity.AddAccessRule(
                            new FileSystemAccessRule(computernameAccount, FileSystemRights.FullControl, AccessControlType.Allow));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                    }
                    File.SetAccessControl(FilePath, fSecurity);
                }
            }
            catch (Exception Ex)
            {
                Logger.LogError(Ex);
            }
        }

        // Logger.LogError calls GetDataLocalizationPath, which calls this again: one round per thread.
        [ThreadStatic] private static bool _settingDirectoryAttributes;

        internal static void SetDirectoryAttributes(string DirectoryPath)
        {
            // A nested call on the same thread returns at once, which stops the recursion through
            // Logger.LogError. Calls on other threads are not blocked.
            if (_settingDirectoryAttributes) return;
            _settingDirectoryAttributes = true;
            try
            {
                if (!Directory.Exists(DirectoryPath))
                    return;
                if (System.Environment.OSVersion.Version.Major >= 6)
                {
                    DirectorySecurity dSecurity = Directory.GetAccessControl(DirectoryPath);
                    AuthorizationRuleCollection accessRules =
                       dSecurity.GetAccessRules(false, true, typeof(System.Security.Principal.NTAccount));
                    foreach (AuthorizationRule rule in accessRules) //Only set, NO RESET!! 
                    {
                        // Here each rule has its own try, so one identity that cannot be added
                        // does not stop the remaining ones from being granted.
                        try
                        {
                            string computernameAccount = rule.IdentityReference.Value.ToString();
                            dSecurity.AddAccessRule(
                            new FileSystemAccessRule(computernameAccount, FileSystemRights.FullControl, AccessControlType.Allow));
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex);
                        }
                    }
                    Directory.SetAccessControl(DirectoryPath, dSecurity);
                }
            }
            catch (Exception Ex)
            {
                Logger.LogError(Ex);
            }
            finally
            {
                // Cleared in finally so the guard is released after the early return for a missing
                // directory and after a logged error as well.
                _settingDirectoryAttributes = false;
            }
        }
    }
}
