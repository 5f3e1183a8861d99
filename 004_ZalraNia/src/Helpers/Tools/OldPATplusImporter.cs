/*
 * Runs the old-data import from settingZalraNia.db in the application data folder. Import reads
 * the flag and, if it is unset, finds the folder through the this.settingsFolder entry, with the
 * app's own data folder as fallback. It then passes the files found there to
 * ConvertToPatContextConverter.ClientContext and writes the newPatPlus_import flag. Import does
 * nothing when the database file is absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using System.Windows.Threading;

namespace ZalraNia.Helpers.Tools
{
    /// <summary>
    /// One-time import of the older edition's data. A flag row in settingZalraNia.db records that it
    /// ran.
    /// </summary>
    public class OldPATplusImporter
    {
        /// <summary>
        /// True only when the row exists and its text parses as a boolean true, such as True. A
        /// missing row, a missing database, or text like 1 all read as false.
        /// </summary>
        private bool WasImported
        {
            get
            {
                if (File.Exists(ZalraNiaSettings.GetDataLocalizationPath() + "settingZalraNia.db"))
                {
                    string SQLiteconectionString = @ZalraNiaSettings.GetDataLocalizationPath() +
                    @"settingZalraNia.db";

                    using (SQLiteConnection connection =
                        new SQLiteConnection("Data Source=" + SQLiteconectionString +
                                             ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=MEMORY;PRAGMA encoding = \"UTF-8\";Password=DATABASE_PASSWORD;PRAGMA locking_mode = EXCLUSIVE;"))
                    {
                        if (connection.State != ConnectionState.Open)
                            connection.Open();
                        SQLiteCommand cmd = connection.CreateCommand();
                        cmd.CommandText = "Select `SET_Value` from `Settings` Where `SET_Key` = 'newPatPlus_import' ";
                        object value = cmd.ExecuteScalar();
                        bool retVal = false;
                        cmd.Dispose();
                        connection.Close();
                        return (value != null && bool.TryParse(value.ToString(), out retVal) && retVal);

                    }
                }
                return false;
            }
            set
            {
                if (File.Exists(ZalraNiaSettings.GetDataLocalizationPath() + "settingZalraNia.db"))
                {
                    // Full-control rights on the database file are widened before it is opened for
                    // writing.
                    TrySetPriviligesToOldPatPlusFiles();
                    string SQLiteconectionString = @ZalraNiaSettings.GetDataLocalizationPath() +
                    @"settingZalraNia.db";

                    using (SQLiteConnection connection =
                        new SQLiteConnection("Data Source=" + SQLiteconectionString +
                                             ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=MEMORY;PRAGMA encoding = \"UTF-8\";Password=DATABASE_PASSWORD;PRAGMA locking_mode = EXCLUSIVE;"))
                    {
                        if (connection.State != ConnectionState.Open)
                            connection.Open();
                        SQLiteCommand cmd = connection.CreateCommand();
                        cmd.CommandText = "insert or replace into `Settings` (`SET_Key`, `SET_Value`) Values ('newPatPlus_import', @value)";
                        // The value is stored as its ToString text, True or False, which is the
                        // form the getter parses back.
                        cmd.Parameters.AddWithValue("@value", value.ToString());
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        connection.Close();
                    }
                }
            }
        }

        private void TrySetPriviligesToOldPatPlusFiles()
        {
            try
            {
                if (File.Exists(ZalraNiaSettings.GetDataLocalizationPath() + "settingZalraNia.db"))
                {
                    ApplicationDataAndAccesInSystem.SetFileAttributes(ZalraNiaSettings.GetDataLocalizationPath() + "settingZalraNia.db");
                }
            }
            catch (Exception Ex)
            {
                Logger.LogInfo("Unable to set priviliges to old PATplus database");
                Logger.LogError(Ex);
            }

        }

        /// <summary>
        /// Builds the folder that holds the old data files. A stored folder like C:\Data gets a
        /// backslash and UserData\ appended, giving C:\Data\UserData\. An empty or missing entry
        /// falls back to the current data folder plus UserData\. Import checks that the database
        /// file exists before calling this.
        /// </summary>
        private string GetOldPatPlusDataLocalization()
        {
            string SQLiteconectionString = @ZalraNiaSettings.GetDataLocalizationPath() +
                    @"settingZalraNia.db";
            SQLiteConnection connection =
                        new SQLiteConnection("Data Source=" + SQLiteconectionString +
                                             ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=MEMORY;PRAGMA encoding = \"UTF-8\";Password=DATABASE_PASSWORD;PRAGMA locking_mode = EXCLUSIVE;");
            if (connection.State != ConnectionState.Open)
                connection.Open();
            SQLiteCommand cmd = connection.CreateCommand();
            cmd.CommandText = "Select `SET_Value` from `Settings` where `SET_Key`= 'this.settingsFolder'";
            object value = cmd.ExecuteScalar();
            cmd.Dispose();
            connection.Close();
            connection.Dispose();
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                string retVal = value.ToString();
                if (!retVal.EndsWith(@"\"))
                {
                    retVal += @"\";
                }
                return retVal + "UserData\\";
            }
            else
            {
                return ZalraNiaSettings.GetDataLocalizationPath() + "UserData\\";
            }
        }

        public void Import()
        {
            if (File.Exists(ZalraNiaSettings.GetDataLocalizationPath() + "settingZalraNia.db"))
            {
                if (!this.WasImported)
                {
                    // Only files directly in the folder are listed. A missing folder makes
                    // GetFiles throw, and that exception leaves Import without setting the flag.
                    string[] filePaths = Directory.GetFiles(GetOldPatPlusDataLocalization());
                    // When no files are found the flag stays unset, so the next call looks again.
                    if (filePaths != null && filePaths.Length > 0)
                    {
                        List<IDatabaseContext> tmpContexts = ConvertToPatContextConverter.ClientContext(filePaths.ToList());

                        try
                        {

                            // The flag is set only after the conversion call returns. If that call
                            // throws, the exception leaves Import with the flag still false, and a
                            // later run tries again.
                            WasImported = true;

                        }
                        catch (Exception ex)
                        {
                            foreach (var context in tmpContexts)
                            {
                            }
                            throw ex;
                        }
                    }
                }
            }
        }
    }
}
