/*
 * Wraps one SQLite file, whose path ends in tdbf, as an Entity Framework context over a tree of
 * nodes with tests, electrical tests, results, values, images, files and grid layouts.
 * CreateContext is the entry point. It builds the schema for a new file or migrates an existing
 * one through Update, which reads DbVersion from the Settings table and applies numbered steps up
 * to 8 on a short-lived raw connection, and only then does the context open its own connection.
 * Once open, entities go through the DbSets mapped in OnModelCreating, while Settings and
 * PAT8XXSettings key/value rows are read and written with raw commands on the context's
 * connection. Changes stay in the change tracker until ApplyChanges or AddCustomer calls
 * SaveChanges, and CancelChanges reverts them. The context disposes itself when ZalraNiaSettings
 * raises a free-resources request naming its customer node's short name.
 */
#pragma warning disable 1591

namespace ZalraNia.Model.DatabaseEngine {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using ZalraNia.Helpers.Tools;
    using ZalraNia.Model.SettingsProvider;
    using ZalraNia.Model.Structure;
    using ZalraNia.Model.Structure.Settings;

    /// <summary>
    /// Entity Framework takes the provider services configuration for this context from
    /// SQLiteConfiguration.
    /// </summary>
    [DbConfigurationType(typeof(SQLiteConfiguration))]
    public class ZalraNiaContext : DbContext, IDatabaseContext {
        #region Fields

        /// <summary>
        /// Target schema version. Update runs the numbered steps while the DbVersion stored in
        /// Settings is below this value, and the last step writes 8, so a new step must raise both.
        /// </summary>
        private static readonly int DbVersion = 8;
        /// <summary>
        /// Connection cached on first use by the instance SetSetting and GetSetting from
        /// Database.Connection. The customer-free handler closes it, and Dispose sets it to null.
        /// </summary>
        private DbConnection _connection;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Creates the key/value table read by GetClientFileName. SQLite throws if the table
        /// already exists, so callers check CheckForPAT8XXSettingsTable first. The UNIQUE Key lets
        /// SetClientFileName's INSERT OR REPLACE keep one row per key.
        /// </summary>
        private void CreatePAT8XXSettingsTable() {
            if (Database.Connection.State != ConnectionState.Open) {
                Database.Connection.Open();
            }
            DbCommand command = Database.Connection.CreateCommand();
            command.CommandText = "Create table `PAT8XXSettings` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                "`Key` TEXT UNIQUE, `Value` TEXT);";
            command.ExecuteNonQuery();
            command.Dispose();
        }

        /// <summary>
        /// Looks the table up in sqlite_master. ExecuteScalar yields null when no row matches,
        /// which becomes false. It opens the connection if needed, so the connection is open for
        /// whatever the caller runs next.
        /// </summary>
        private bool CheckForPAT8XXSettingsTable() {
            if (Database.Connection.State != ConnectionState.Open) {
                Database.Connection.Open();
            }
            DbCommand command = Database.Connection.CreateCommand();
            command.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name='PAT8XXSettings';";
            object result = command.ExecuteScalar();
            command.Dispose();
            return (result != null);
        }

        /// <summary>
        /// Returns the Value stored under the key clientDB. It returns an empty string when the
        /// table or the row is missing, so a caller cannot tell "never set" from a value that was
        /// set to empty.
        /// </summary>
        public string GetClientFileName() {
            if (Database.Connection.State != ConnectionState.Open) {
                Database.Connection.Open();
            }
            if (CheckForPAT8XXSettingsTable()) {
                DbCommand command = Database.Connection.CreateCommand();
                command.CommandText = "Select `Value` from `PAT8XXSettings` where `Key` = @key";
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@key", "clientDB"));
                object result = command.ExecuteScalar();
                command.Dispose();
                return (result == null) ? string.Empty : result.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates the table on first use, then writes under clientDB, and the UNIQUE key makes
        /// INSERT OR REPLACE overwrite the earlier value. No explicit open is needed, because the
        /// table check opens the connection.
        /// </summary>
        public void SetClientFileName(string FileName) {
            if (CheckForPAT8XXSettingsTable() == false) {
                CreatePAT8XXSettingsTable();
            }
            DbCommand command = Database.Connection.CreateCommand();
            command.CommandText = "INSERT OR REPLACE INTO `PAT8XXSettings` (`Key`,`Value`) VALUES " +
                "('clientDB', @value)";
            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@value", FileName));
            command.ExecuteNonQuery();
            command.Dispose();
        }

        /// <summary>
        /// Returns null for an empty path, for a path whose lower-cased text does not end in tdbf,
        /// or for a missing file when CreateNewDatabase is false. A new file gets CreateStructure
        /// and then Update, and an existing file gets only Update. Update only logs its errors, so
        /// a context is still returned for a file whose migration failed. Example: "a.TDBF" with no
        /// file and CreateNewDatabase true is created, migrated to version 8 and opened.
        /// </summary>
        public static ZalraNiaContext CreateContext(string Path, bool CreateNewDatabase) {
            if (string.IsNullOrEmpty(Path)) {
                return null;
            }
            if (Path.ToLower().EndsWith("tdbf") == false) {
                return null;
            }
            if (!File.Exists(Path) & CreateNewDatabase) {
                System.Data.SQLite.SQLiteConnection.CreateFile(Path);
                ApplicationDataAndAccesInSystem.SetFileAttributes(Path);
                CreateStructure(Path);
                Update(Path); // adds Settings, the grid tables and DbVersion to the new file
            } else if (File.Exists(Path)) {
                Update(Path);
            } else {
                return null;
            }
            // Runs for existing files as well as new ones, after any migration has rewritten the
            // file.
            ApplicationDataAndAccesInSystem.SetFileAttributes(Path);

            return new ZalraNiaContext(@"Data Source=" + Path + ";Version=3;" +
                "PRAGMA count_changes=OFF;" +
                "PRAGMA temp_store=memory;" +
                "PRAGMA synchronous = OFF;" +
                "PRAGMA journal_mode = MEMORY;" +
                "PRAGMA encoding=\"UTF-8\";");
        }

        /// <summary>
        /// Private, so instances come only from CreateContext after the file has been migrated. The
        /// base call passes true, so the context owns the SQLiteConnection and disposing the
        /// context disposes it. The initializer is registered for the context type on every
        /// construction. The connection opens at once, so raw commands can run without opening it
        /// themselves. Subscribing to the static event keeps this instance reachable until the
        /// handler unsubscribes.
        /// </summary>
        private ZalraNiaContext(string ConnectionString) :
            base(new System.Data.SQLite.SQLiteConnection(ConnectionString), true) {
            Database.SetInitializer(new CreateDatabaseIfNotExists<ZalraNiaContext>());
            Database.Connection.Open();
            ZalraNiaSettings.RequestFreeCustomerResources += OnCustomerResourcesFreeRequest;
        }

        /// <summary>
        /// Disposes the context only if its first Customer node's ShortName equals e.CustomerId.
        /// Customer is read before Dispose, because querying a disposed context throws. Any error,
        /// including one from that query, is logged and swallowed, and the subscription then stays
        /// in place.
        /// </summary>
        private void OnCustomerResourcesFreeRequest(object sender, CustomerEventArg e) {
            try {
                Tree _customer = this.Customer;
                if (_customer != null && _customer.ShortName == e.CustomerId) {
                    if (_connection != null) {
                        _connection.Close();
                        _connection.Dispose();
                    }
                    Dispose(true);
                    ZalraNiaSettings.RequestFreeCustomerResources -= OnCustomerResourcesFreeRequest;
                    _connection = null;
                }
            } catch (Exception ex) {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Sets Entity Framework's Log to a delegate that drops every message, replacing any logger
        /// set before.
        /// </summary>
        internal void SetLog() {
            this.Database.Log = l => { return; };
        }

        /// <summary>
        /// Creates the current schema in a new file, without Settings and the grid tables;
        /// CreateContext runs Update on the still empty file right after, which adds them and the
        /// DbVersion. Errors are only logged, and the caller goes on to open the file anyway.
        /// </summary>
        private static void CreateStructure(string Path) {
            try {
                System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(@"Data Source=" + Path);
                conn.Open();
                System.Data.SQLite.SQLiteCommand command = conn.CreateCommand();
                // Column names must match the entity mapping. ParentId, TreeId, TestId and
                // ElectricalTestId are the foreign keys named with MapKey in OnModelCreating.
                // ContactPersonId, NotificationDate and ReTestDate are the columns Update looks
                // for in older files.
                command.CommandText = "Create table `Tree` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                    "`State` INT, `Name` TEXT, `ShortName` TEXT, `Type` INT, " +
                    "`ParentId` INTEGER, `TemplateId` INTEGER, `AddDate` DATETIME, `SequenceId` TEXT, " +
                    "`ContactPersonId` INTEGER, `NotificationDate` DATETIME, `ReTestDate` DATETIME);";
                command.ExecuteNonQuery();

                command.CommandText = "Create table `TreeValue` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                    "`Key` TEXT, `Value` TEXT, `TreeId` INTEGER);";
                command.ExecuteNonQuery();

                command.CommandText = "Create table `Test` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT, `Date` DATETIME, " +
                    "`Evaluation` INT, `TreeId` INTEGER, `MeterId` INTEGER, `InspectorId` INTEGER, `Sequence` TEXT, `Description` TEXT);";
                command.ExecuteNonQuery();

                command.CommandText = "Create table `ElectricalTest` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT,`Evaluation` INT, " +
                                            "`Type` TEXT, `TestId` INTEGER, `Date` DATETIME);";
                command.ExecuteNonQuery();

                command.CommandText = "Create table `ElectricalResult` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT,`Key` TEXT, " +
                                            "`Value` TEXT, `ElectricalTestId` INTEGER, `IsDefault` Boolean, `IsLimit` Boolean);";
                command.ExecuteNonQuery();

                command.CommandText = "Create table `TreeImage` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                                            "`Localization` TEXT, `TreeId` INTEGER);";
                command.ExecuteNonQuery();

                command.CommandText = "Create table `TestFile` (`Id` INTEGER PRIMARY KEY AUTOINCREMENT, " +
                    "`Localization` TEXT, `ElectricalTestId` INTEGER);";
                command.ExecuteNonQuery();

                conn.Close();
                command.Dispose();
                conn.Dispose();
            } catch (System.Data.SQLite.SQLiteException sqlite) {
                Logger.LogInfo("DATABASE ERROR, could not create customer structure!");
                Logger.LogError(sqlite);
            } catch (Exception ex) {
                Logger.LogInfo("UNKNOWN ERROR, could not create customer structure!");
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Migrates a file in place on its own connection. GetDBVersion returns -1 when Settings or
        /// its DbVersion row is missing, which sends both very old files and fresh CreateStructure
        /// files into the first block. Each later block runs only when the local version equals its
        /// number and then writes the next number, so one call can climb from 1 to 8. For a fresh
        /// file, the first block finds every column present, creates Settings and sets 1. Steps 1
        /// to 4 then run on empty tables, step 5's ALTER fails on the existing ReTestDate and is
        /// ignored, and steps 6 and 7 add the grid tables.
        /// </summary>
        private static void Update(string Path) {
            // Fix old databases which are missing Contact Person -> caused SQLite exception after open
            try {
                System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(@"Data Source=" + Path);
                conn.Open();
                // Cleanup DB
                try {
                    // VACUUM rebuilds the file to reclaim free pages. It runs on every open,
                    // before the version check, and a failure is logged without stopping the
                    // migration.
                    System.Data.SQLite.SQLiteCommand command3 = conn.CreateCommand();
                    command3.CommandText = "VACUUM";
                    command3.ExecuteNonQuery();
                    command3.Dispose();
                } catch (Exception ex) {
                    Logger.LogError(ex);
                }
                int dbVersion = GetDBVersion(conn);
                // Files at DbVersion or above skip every step, and a stored number above 8 is left
                // as it is.
                if (dbVersion < DbVersion) {
                    System.Data.SQLite.SQLiteCommand command = conn.CreateCommand();
                    // Reads the stored CREATE text from sqlite_master and tests it for a column
                    // name as a substring, rather than relying on the version number, since a file
                    // at -1 may be old or may have just been created.
                    if (dbVersion < 1) {
                        // Check if Tree table is updated
                        command.CommandText = string.Format(
                                @"SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '{0}'", "Tree");
                        System.Data.SQLite.SQLiteDataReader rdr = command.ExecuteReader();
                        if (rdr.Read()) {
                            bool isContactPersonTableUpdated = rdr.GetString(0).Contains("ContactPersonId");
                            rdr.Close();
                            if (isContactPersonTableUpdated == false) {
                                command.CommandText = "ALTER TABLE `Tree` ADD COLUMN `ContactPersonId` INTEGER;";
                                command.ExecuteNonQuery();
                            }
                        }
                        // Runs whether or not the column was just added, so older rows that
                        // already had the column but hold null are set as well.
                        command.CommandText = "UPDATE `Tree` SET `ContactPersonId`= -1 Where `ContactPersonId` IS NULL";
                        command.ExecuteNonQuery();

                        // Reset command
                        command.CommandText = string.Format(
                                @"SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '{0}'", "Tree");
                        // One command object is reused for every statement in this method, with
                        // CommandText swapped each time. The previous reader is disposed before
                        // the command runs its next query.
                        rdr.Dispose();
                        rdr = command.ExecuteReader();
                        if (rdr.Read()) {
                            bool isNotificationTableUpdated = rdr.GetString(0).Contains("NotificationDate");
                            rdr.Close();
                            if (isNotificationTableUpdated == false) {
                                command.CommandText = "ALTER TABLE `Tree` ADD COLUMN `NotificationDate` DateTime;";
                                command.ExecuteNonQuery();
                            }
                        }
                        rdr.Dispose();
                        // Reset command
                        command.CommandText = string.Format(
                                @"SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '{0}'", "ElectricalResult");
                        rdr = command.ExecuteReader();
                        if (rdr.Read()) {
                            bool isDefaultAdded = rdr.GetString(0).Contains("IsDefault");
                            rdr.Close();
                            // IsDefault and IsLimit are added together, and a file lacking them
                            // also gets the Settings table with DbVersion 1 here.
                            if (isDefaultAdded == false) {
                                command.CommandText = "ALTER TABLE `ElectricalResult` ADD COLUMN `IsDefault` Boolean;";
                                command.ExecuteNonQuery();
                                command.CommandText = "ALTER TABLE `ElectricalResult` ADD COLUMN `IsLimit` Boolean;";
                                command.ExecuteNonQuery();
                                command.CommandText = "Create table `Settings` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                                                            "`Key` VARCHAR(124) UNIQUE, `Value` TEXT);";
                                command.ExecuteNonQuery();
                                SetSetting("DbVersion", "1", conn);
                            }
                        }
                        rdr.Dispose();
                        // Reset command
                        command.CommandText = string.Format(
                                @"SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '{0}'", "Settings");
                        rdr = command.ExecuteReader();
                        if (rdr.Read()) {
                            bool isIdInColumns = rdr.GetString(0).Contains("Id");
                            rdr.Close();
                            if (isIdInColumns == false) {
                                command.CommandText = "Create table `Settings` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                                                            "`Key` VARCHAR(124) UNIQUE, `Value` TEXT);";
                                command.ExecuteNonQuery();
                                SetSetting("DbVersion", "1", conn);
                            }
                        } else {
                            rdr.Close();
                            // Settings is absent, so it is created and the local version becomes
                            // 1, letting the steps from 1 on run in this same call.
                            command.CommandText = "Create table `Settings` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT," +
                                                                        "`Key` VARCHAR(124) UNIQUE, `Value` TEXT);";
                            command.ExecuteNonQuery();
                            SetSetting("DbVersion", "1", conn);
                            dbVersion = 1;
                        }
                        rdr.Dispose();
                    }
                    // Marks the standard result rows. For a key such as RISO, the rows keyed RISO
                    // and RISO_RISO get IsDefault, and RISO_Limit and RISO_RISO_Limit get IsLimit.
                    // HV_IHV is handled on its own, then every remaining null flag becomes 0. If
                    // any statement throws, the empty catch leaves the version at 1, no later
                    // equality check matches, and the remaining steps wait for the next open.
                    if (dbVersion == 1) {
                        try {
                            // Reset command
                            List<string> keys = new List<string>();
                            keys.Add("RISO");
                            keys.Add("RPE");
                            keys.Add("ISUB");
                            keys.Add("IPE");
                            keys.Add("Idelta");
                            keys.Add("It");
                            keys.Add("Iclamp");
                            foreach (string key in keys) {
                                command.CommandText = "Update `ElectricalResult` Set `IsDefault`=1 where `Key` ='" + key + "'";
                                command.ExecuteNonQuery();
                                command.CommandText = "Update `ElectricalResult` Set `IsDefault`=1 where `Key` ='" + key + "_" + key + "'";
                                command.ExecuteNonQuery();
                                command.CommandText = "Update `ElectricalResult` Set `IsLimit`=1 where `Key` ='" + key + "_Limit'";
                                command.ExecuteNonQuery();
                                command.CommandText = "Update `ElectricalResult` Set `IsLimit`=1 where `Key` ='" + key + "_" + key + "_Limit'";
                                command.ExecuteNonQuery();
                            }
                            // First case
                            command.CommandText = "Update `ElectricalResult` Set `IsDefault`=1 where `Key` ='HV_IHV'";
                            command.ExecuteNonQuery();
                            command.CommandText = "Update `ElectricalResult` Set `IsLimit`=1 where `Key` ='HV_IHV_Limit'";
                            command.ExecuteNonQuery();
                            // Reset command
                            command.CommandText = "Update `ElectricalResult` Set `IsDefault`=0 where `IsDefault` is null";
                            command.ExecuteNonQuery();
                            command.CommandText = "Update `ElectricalResult` Set `IsLimit`=0 where `IsLimit` is null";
                            command.ExecuteNonQuery();
                            SetSetting("DbVersion", "2", conn);
                            dbVersion = 2;
                        } catch {
                        }
                    }
                    // Sets any remaining null flags to 0 and moves to 3. On failure the version
                    // stays at 2, and steps 3 to 8 are skipped in this call.
                    if (dbVersion == 2) {
                        try {
                            // Reset command
                            command.CommandText = "Update `ElectricalResult` Set `IsDefault`=0 where `IsDefault` is null";
                            command.ExecuteNonQuery();
                            command.CommandText = "Update `ElectricalResult` Set `IsLimit`=0 where `IsLimit` is null";
                            command.ExecuteNonQuery();
                            SetSetting("DbVersion", "3", conn);
                            dbVersion = 3;
                        } catch {
                        }
                    }

                    // Sets Type to 3 on every Tree row whose TemplateId is 2. As in steps 1 and 2,
                    // a failure keeps the version and stops the chain for this call.
                    if (dbVersion == 3) {
                        try {
                            command.CommandText = "UPDATE `Tree` Set `Type` = 3 WHERE `TemplateId` = 2";
                            command.ExecuteNonQuery();
                            SetSetting("DbVersion", "4", conn);
                            dbVersion = 4;
                        } catch {
                        }
                    }

                    // Changes Type 2 to 5 on every Tree row. Step 3 only writes 3, so rows it
                    // changed are not touched here.
                    if (dbVersion == 4) {
                        try {
                            command.CommandText = "UPDATE `Tree` Set `Type` = 5 WHERE `Type` = 2";
                            command.ExecuteNonQuery();
                            SetSetting("DbVersion", "5", conn);
                            dbVersion = 5;
                        } catch {
                        }
                    }

                    // The version moves to 6 even when the ALTER throws, which is what happens
                    // when ReTestDate already exists, as in files from CreateStructure.
                    if (dbVersion == 5) {
                        try {
                            command.CommandText = "ALTER TABLE `Tree` ADD COLUMN `ReTestDate` DATETIME;";
                            command.ExecuteNonQuery();
                        } catch {
                        }
                        SetSetting("DbVersion", "6", conn);
                        dbVersion = 6;
                    }
                    // The grid tables are absent from CreateStructure. A new file gets them through
                    // these steps when CreateContext updates it. The version advances even
                    // if CREATE fails, for example because the tables already exist.
                    if (dbVersion == 6) {
                        try {
                            command.CommandText = "Create table `Grids` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT, `GridId` VARCHAR(124) UNIQUE);";
                            command.ExecuteNonQuery();
                            command.CommandText = "Create table `GridColumns` (`Id` INTEGER PRIMARY KEY  AUTOINCREMENT, `Name` VARCHAR(124), `Position` INT);";
                            command.ExecuteNonQuery();
                        } catch (Exception ex) {
                            Logger.LogError(ex);
                        }
                        SetSetting("DbVersion", "7", conn);
                        dbVersion = 7;
                    }

                    // Unlike step 6, the version reaches 8 only when the ALTER succeeds. On
                    // failure it stays at 7, and the step runs again on the next open.
                    if (dbVersion == 7) {
                        try {
                            command.CommandText = "ALTER TABLE `GridColumns` ADD COLUMN `GridId` INT;";
                            command.ExecuteNonQuery();
                            SetSetting("DbVersion", "8", conn);
                            dbVersion = 8;
                        } catch (Exception ex) {
                            Logger.LogError(ex);
                        }
                    }

                    command.Dispose();
                }
                conn.Close();
                conn.Dispose();
            } catch (Exception ex) {
                // Errors outside the inner try blocks end here, such as a failed open or
                // VACUUM-independent failures in the first block. The path and file size are
                // logged, and CreateContext still goes on to open the file.
                FileInfo info = new FileInfo(Path);
                Logger.LogInfo(string.Format("Could no update following file: {0}", Path));
                Logger.LogError(ex);
                Logger.LogInfo(string.Format("File stats:\nPath: {0}\nSize: {1}\n---------------------",
                                        Path, info.Length.ToString()));
            }
        }

        /// <summary>
        /// Deletes every row of tableName whose column whereParameter is null. Both names are
        /// placed into the SQL text with string.Format, and the only caller passes fixed table and
        /// column names.
        /// </summary>
        private static void DeleteNullRows(string tableName, string whereParameter, System.Data.SQLite.SQLiteConnection connection) {
            using (System.Data.SQLite.SQLiteCommand cmd = connection.CreateCommand()) {
                cmd.CommandText = string.Format("Delete from `{0}` where `{1}` is null", tableName, whereParameter);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes child rows with no parent key. These are tests without a tree, electrical tests
        /// without a test, results and files without an electrical test, and tree values and images
        /// without a tree. A row pointing at a parent Id that no longer exists is kept, because
        /// only null is checked.
        /// </summary>
        private static void DeleteUnrelatedData(System.Data.SQLite.SQLiteConnection conn) {
            var tabAndCol = new[] {
                new[]{"Test","TreeId"},
                new[]{"ElectricalTest","TestId"},
                new[]{"ElectricalResult","ElectricalTestId"},
                new[]{"TestFile","ElectricalTestId"},
                new[]{"TreeValue","TreeId"},
                new[]{"TreeImage","TreeId"},
            };
            foreach (string[] data in tabAndCol) {
                DeleteNullRows(data[0], data[1], conn);
            }
        }

        /// <summary>
        /// Repairs the Tree table in three passes inside one transaction on its own connection.
        /// First, each node with Type above 1 and no ParentId is merged into a same-named node of
        /// that Type that has a parent, or gets ParentId 1 if none exists. Second,
        /// DeleteUnrelatedData drops child rows with null parent keys. Third, for each ShortName
        /// the row with the highest Id is kept and every other row with that name is merged into
        /// it. Any exception rolls everything back and logs the path and size.
        /// </summary>
        private static void IntegrityCheck(string Path) {
            System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(
                    @"Data Source=" + Path + ";Version=3;" +
                                       "PRAGMA count_changes=OFF;" +
                                       "PRAGMA temp_store=memory;" +
                                       "PRAGMA synchronous = OFF;" +
                                       "PRAGMA journal_mode = MEMORY;" +
                                       "PRAGMA encoding=\"UTF-8\";");
            conn.Open();
            System.Data.SQLite.SQLiteCommand comm = conn.CreateCommand();
            comm.CommandText = "BEGIN TRANSACTION";
            comm.ExecuteNonQuery();
            try {
                // Orphans are read into a DataTable once, before any change, so deletions and
                // re-parenting inside the loop do not alter the list being walked.
                comm.CommandText = "SELECT * FROM `Tree` WHERE `Type` > 1 AND `ParentId` is null ";
                System.Data.SQLite.SQLiteDataAdapter reader = new System.Data.SQLite.SQLiteDataAdapter(comm);
                System.Data.DataTable table = new System.Data.DataTable();
                reader.Fill(table);
                foreach (System.Data.DataRow row in table.Rows) {
                    using (System.Data.SQLite.SQLiteCommand command = conn.CreateCommand()) {
                        string shortName = row["ShortName"].ToString();
                        command.CommandText = "SELECT * FROM `Tree` WHERE `ShortName` = @shortName AND `Type` = " + row["Type"].ToString() + " AND `ParentId` not null";
                        command.Parameters.Add("@shortName", DbType.String).Value = shortName;
                        System.Data.SQLite.SQLiteDataAdapter reader2 = new System.Data.SQLite.SQLiteDataAdapter(command);
                        System.Data.DataTable table2 = new System.Data.DataTable();
                        reader2.Fill(table2);
                        // 1 becomes the ParentId when no same-named node with a parent is found.
                        long parentId = 1;
                        // The first row returned becomes the keeper. The orphan's tests move to
                        // it, and the orphan's TreeValue rows, TreeImage rows and Tree row are
                        // deleted. Every further match from index 1 on is handled the same way.
                        // Example: orphan 12 with parented matches 5 and 8, with 5 returned first:
                        // tests of 12 and 8 move to 5, and 12 and 8 are deleted.
                        if (table2.Rows.Count > 0) {
                            parentId = (long)table2.Rows[0]["Id"];
                            using (System.Data.SQLite.SQLiteCommand comm2 = conn.CreateCommand()) {
                                comm2.CommandText = "UPDATE `Test` Set `TreeId`='" + parentId + "' WHERE `TreeId` =" + row["Id"].ToString();
                                comm2.ExecuteNonQuery();
                                comm2.CommandText = "DELETE FROM `TreeValue` WHERE `TreeId` = " + row["Id"].ToString() + ";";
                                comm2.ExecuteNonQuery();
                                comm2.CommandText = "DELETE FROM `TreeImage` WHERE `TreeId` = " + row["Id"].ToString() + ";";
                                comm2.ExecuteNonQuery();
                                comm2.CommandText = "DELETE FROM `Tree` WHERE `Id` = " + row["Id"].ToString() + ";";
                                comm2.ExecuteNonQuery();
                                if (table2.Rows.Count > 1) {
                                    for (int i = 1; i < table2.Rows.Count; i++) {
                                        System.Data.DataRow row2 = table2.Rows[i];
                                        comm2.CommandText = "UPDATE `Test` Set `TreeId`='" + parentId + "' WHERE `TreeId` =" + row2["Id"].ToString();
                                        comm2.ExecuteNonQuery();
                                        comm2.CommandText = "DELETE FROM `TreeValue` WHERE `TreeId` = " + row2["Id"].ToString() + ";";
                                        comm2.ExecuteNonQuery();
                                        comm2.CommandText = "DELETE FROM `TreeImage` WHERE `TreeId` = " + row2["Id"].ToString() + ";";
                                        comm2.ExecuteNonQuery();
                                        comm2.CommandText = "DELETE FROM `Tree` WHERE `Id` = " + row2["Id"].ToString() + ";";
                                        comm2.ExecuteNonQuery();
                                    }
                                }
                            }
                        } else {
                            using (System.Data.SQLite.SQLiteCommand command2 = conn.CreateCommand()) {
                                command2.CommandText = "UPDATE `Tree` Set `ParentId`=" + parentId + " WHERE `Id` = " + row["Id"].ToString();
                                command2.ExecuteNonQuery();
                            }
                        }
                    }
                }

                DeleteUnrelatedData(conn);

                // Selects every Tree row that is not the highest Id for its ShortName. Grouping is
                // by ShortName alone, so same-named nodes of different Types are merged too.
                comm.CommandText = "Select Id, ShortName, Type from Tree where Id not in (select max(Id) from Tree group by ShortName)";
                System.Data.SQLite.SQLiteDataAdapter reader3 = new System.Data.SQLite.SQLiteDataAdapter(comm);
                System.Data.DataTable table3 = new System.Data.DataTable();
                reader3.Fill(table3);
                foreach (System.Data.DataRow row in table3.Rows) {
                    using (System.Data.SQLite.SQLiteCommand command = conn.CreateCommand()) {
                        object shortName = row["ShortName"];
                        // Looks up that highest Id per row. The id stays -1 when nothing matches,
                        // and only a positive id leads to the merge.
                        command.CommandText = "Select Id, ShortName from Tree where ShortName= @shortName and Id in (select max(Id) from Tree group by ShortName)";
                        command.Parameters.Add("@shortName", DbType.String).Value = shortName;
                        object result = command.ExecuteScalar();
                        long id = (result == null) ? -1 : (long)result;
                        if (id > 0) {
                            using (System.Data.SQLite.SQLiteCommand command2 = conn.CreateCommand()) {
                                // Example for ShortName A with rows 4 and 9. Tests of 4 move to 9,
                                // and children of 4 other than 9 are re-parented to 9. If 9's
                                // parent was 4, it gets ParentId 1 so it does not point at the
                                // deleted row. Then 4's values, images and row are deleted.
                                command2.CommandText = "UPDATE `Test` Set `TreeId`='" + id + "' WHERE `TreeId` =" + row["Id"].ToString();
                                command2.ExecuteNonQuery();
                                command2.CommandText = "UPDATE `Tree` Set `ParentId`='" + id + "' WHERE `ParentId` =" + row["Id"].ToString()
                                                        + " and Id is not " + id;
                                command2.ExecuteNonQuery();
                                command2.CommandText = "UPDATE `Tree` Set `ParentId`='" + 1 + "' WHERE `ParentId` =" + row["Id"].ToString()
                                                        + " and Id = " + id;
                                command2.ExecuteNonQuery();
                                command2.CommandText = "DELETE FROM `TreeValue` WHERE `TreeId` = " + row["Id"].ToString() + ";";
                                command2.ExecuteNonQuery();
                                command2.CommandText = "DELETE FROM `TreeImage` WHERE `TreeId` = " + row["Id"].ToString() + ";";
                                command2.ExecuteNonQuery();
                                command2.CommandText = "DELETE FROM `Tree` WHERE `Id` = " + row["Id"].ToString() + ";";
                                command2.ExecuteNonQuery();
                            }
                        }
                    }
                }
                // COMMIT and ROLLBACK are sent as plain statements on the command that began the
                // transaction. The finally block disposes it and closes the connection in both
                // cases.
                comm.CommandText = "COMMIT";
                comm.ExecuteNonQuery();
            } catch (Exception ex) {
                comm.CommandText = "ROLLBACK";
                comm.ExecuteNonQuery();
                FileInfo info = new FileInfo(Path);
                Logger.LogInfo(string.Format("Could no update following file: {0}", Path));
                Logger.LogError(ex);
                Logger.LogInfo(string.Format("File stats:\nPath: {0}\nSize: {1}\n---------------------",
                                        Path, info.Length.ToString()));
            } finally {
                comm.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Writes through INSERT OR REPLACE, which relies on the UNIQUE Key column so one row per
        /// key remains; for example, DbVersion is overwritten from 1 to 2. Used by Update on the
        /// migration connection before any context exists.
        /// </summary>
        private static void SetSetting(string Key, string Value, System.Data.SQLite.SQLiteConnection Connection) {
            System.Data.SQLite.SQLiteCommand command = Connection.CreateCommand();
            command.CommandText = "INSERT OR REPLACE INTO Settings ('Key','Value') Values(@key, @value);";
            command.Parameters.AddWithValue("@key", Key);
            command.Parameters.AddWithValue("@value", Value);
            command.ExecuteNonQuery();
            command.Dispose();
        }

        /// <summary>
        /// Returns the stored DbVersion, or -1 when the value is empty or not a whole number.
        /// GetSetting gives an empty string both for a missing row and for a missing Settings
        /// table, so both cases yield -1. Example: "8" gives 8.
        /// </summary>
        private static int GetDBVersion(System.Data.SQLite.SQLiteConnection Connection) {
            int i = 0;
            if (int.TryParse(GetSetting("DbVersion", Connection), out i)) {
                return i;
            } else {
                return -1;
            }
        }

        /// <summary>
        /// Any error, such as the Settings table not existing, is logged and turned into an empty
        /// string, which is how Update recognizes files without a version.
        /// </summary>
        private static string GetSetting(string key, System.Data.SQLite.SQLiteConnection Connection) {
            System.Data.SQLite.SQLiteCommand command = Connection.CreateCommand();
            try {
                command.CommandText = "Select `Value` from `Settings` where `Key`=@key";
                command.Parameters.AddWithValue("@key", key);
                object result = command.ExecuteScalar();
                command.Dispose();
                return (result == null) ? string.Empty : result.ToString();
            } catch (Exception ex) {
                Logger.LogError(ex);
                command.Dispose();
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes at once through the context's own connection, cached in _connection on first
        /// call, outside SaveChanges and the change tracker. The logging branch is reached only
        /// when Database.Connection is null.
        /// </summary>
        public void SetSetting(string Key, string Value) {
            if (_connection == null) _connection = this.Database.Connection;
            if (_connection != null) {
                System.Data.Common.DbCommand command = _connection.CreateCommand();
                command.CommandText = "INSERT OR REPLACE INTO Settings ('Key','Value') Values(@key, @value);";
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@key", Key));
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@value", Value));
                command.ExecuteNonQuery();
            } else {
                Logger.LogInfo(string.Format("Could not write Setting for: {0}, value: {1}", Key, Value));
            }
        }

        /// <summary>
        /// Uses the same cached connection as SetSetting, and a missing key gives an empty string.
        /// Unlike the static overload it has no catch, so a failed query, for example on a file
        /// without a Settings table, reaches the caller.
        /// </summary>
        public string GetSetting(string key) {
            if (_connection == null) _connection = this.Database.Connection;
            System.Data.Common.DbCommand command = _connection.CreateCommand();
            command.CommandText = "Select `Value` from `Settings` where `Key`=@key";
            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@key", key));
            object result = command.ExecuteScalar();
            return (result == null) ? string.Empty : result.ToString();
        }

        #endregion Methods

        #region Data

        public DbSet<Tree> Trees { get; set; }
        public DbSet<Test> Tests { get; set; }
        public DbSet<ElectricalTest> ElectricalTests { get; set; }
        public DbSet<ElectricalResult> ElectricalResults { get; set; }
        public DbSet<TreeValue> TreeValues { get; set; }
        public DbSet<TreeImage> TreeImages { get; set; }
        public DbSet<TestFile> ElectricalTestFiles { get; set; }
        public DbSet<Grid> Grids { get; set; }
        public DbSet<GridColumn> GridColumns { get; set; }

        #endregion Data

        #region Relations

        /// <summary>
        /// Removing the pluralizing convention makes entity types map to singular table names,
        /// matching the CREATE statements for Tree, Test, ElectricalTest and the rest. Each MapKey
        /// names an existing foreign key column that has no property on the entity. Ignored
        /// properties have no column and are neither read from nor written to the database.
        /// GridColumn uses a real GridId property as a required key, matching the column that step
        /// 7 adds.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Entity<Tree>()
                .HasOptional<Tree>(p => p.Parent)
                .WithMany(c => c.Childs)
                .Map(m => m.MapKey("ParentId"));
            modelBuilder.Entity<Tree>()
                .HasMany<Test>(t => t.Tests)
                .WithOptional(t => t.Parent)
                .Map(m => m.MapKey("TreeId"));
            modelBuilder.Entity<Tree>()
                .HasMany<TreeValue>(t => t.Values)
                .WithOptional(v => v.Parent)
                .Map(m => m.MapKey("TreeId"));
            modelBuilder.Entity<Tree>()
                .HasMany<TreeImage>(t => t.Images)
                .WithOptional(i => i.Parent)
                .Map(m => m.MapKey("TreeId"));
            modelBuilder.Entity<Tree>()
                .Ignore(t => t.LastTest);
            modelBuilder.Entity<Tree>()
                .Ignore(t => t.Localization);
            modelBuilder.Entity<Tree>()
                .Ignore(t => t.ContactPerson);
            modelBuilder.Entity<Test>()
                .Ignore(t => t.Meter);
            modelBuilder.Entity<Test>()
                .Ignore(t => t.Inspector);
            modelBuilder.Entity<Test>()
                .HasMany<ElectricalTest>(t => t.ElectricalTests)
                .WithOptional(e => e.Parent)
                .Map(m => m.MapKey("TestId"));
            modelBuilder.Entity<ElectricalTest>()
                .Ignore(t => t.HasLimit);
            modelBuilder.Entity<ElectricalTest>()
                .Ignore(t => t.HasFiles);
            modelBuilder.Entity<ElectricalTest>()
                .Ignore(t => t.MainLimit);
            modelBuilder.Entity<ElectricalTest>()
                .Ignore(t => t.MainResult);
            modelBuilder.Entity<ElectricalTest>()
                .HasMany<ElectricalResult>(t => t.ElectricalResults)
                .WithOptional(e => e.Parent)
                .Map(m => m.MapKey("ElectricalTestId"));
            modelBuilder.Entity<ElectricalTest>()
                .HasMany<TestFile>(t => t.Files)
                .WithOptional(e => e.Parent)
                .Map(m => m.MapKey("ElectricalTestId"));

            modelBuilder.Entity<Grid>()
                .HasMany<GridColumn>(t => t.ColumnList)
                .WithRequired(e => e.Grid)
                .HasForeignKey(x => x.GridId);
        }

        #endregion Relations

        #region Methods

        /// <summary>
        /// Queries all Customer-type nodes into a new collection. Adding to or removing from that
        /// collection does not add or remove entities in the context.
        /// </summary>
        public ObservableCollection<Tree> GetCustomer() {
            return new ObservableCollection<Tree>(Trees
                                                    .Where(t => t.Type == TreeType.Customer)
                                                    .ToList());
        }

        /// <summary>
        /// Saves all tracked changes. A failure is only logged, so the caller is not told, and the
        /// changes stay pending in the tracker.
        /// </summary>
        public void ApplyChanges() {
            try {
                if (Database != null && Database.Connection != null) {
                    SaveChanges();
                }
            } catch (Exception ex) {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Stamps AddDate with local time and saves at once, which also saves any other pending
        /// changes. Unlike ApplyChanges, exceptions reach the caller.
        /// </summary>
        public void AddCustomer(Tree Customer) {
            Customer.AddDate = DateTime.Now;
            Trees.Add(Customer);
            SaveChanges();
        }

        /// <summary>
        /// Takes a snapshot with ToList first, because setting State changes what
        /// ChangeTracker.Entries reports. Modified entries get their original values back, Added
        /// entries are detached so they are never inserted, and Deleted entries become Unchanged so
        /// they are not deleted. Each filter is evaluated when its loop starts, so an entry reset
        /// by one loop is Unchanged and skipped by the next.
        /// </summary>
        public void CancelChanges() {
            try {
                List<System.Data.Entity.Infrastructure.DbEntityEntry> entries = ChangeTracker.Entries().Where(x =>
                                                x.State != EntityState.Unchanged).ToList();
                foreach (var entry in entries.Where(x => x.State == EntityState.Modified)) {
                    entry.CurrentValues.SetValues(entry.OriginalValues);
                    entry.State = EntityState.Unchanged;
                }
                foreach (var entry in entries.Where(x => x.State == EntityState.Added)) {
                    entry.State = EntityState.Detached;
                }
                foreach (var entry in entries.Where(x => x.State == EntityState.Deleted)) {
                    entry.State = EntityState.Unchanged;
                }
            } catch (Exception ex) {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Marks a Tree and its whole subtree for deletion, depth first, so children are removed
        /// before their parent. Nothing is saved until SaveChanges runs. Only Device nodes have
        /// their tests, electrical tests and results removed, while every node loses its images and
        /// values. Items that are not a Tree are ignored.
        /// </summary>
        public void Remove(object item) {
            if (item is Tree) {
                Tree node = item as Tree;
                Tree tree = item as Tree;
                if (node.Childs.Count() > 0) {
                    // ToList copies the children before recursing, so the loop does not walk a
                    // collection that the removals can change.
                    foreach (Tree child in node.Childs.ToList()) {
                        Remove(child);
                    }
                }
                if (tree.Type == TreeType.Device) {
                    foreach (Test test in tree.Tests.ToList()) {
                        foreach (ElectricalTest eltest in test.ElectricalTests.ToList()) {
                            foreach (ElectricalResult elresult in eltest.ElectricalResults.ToList()) {
                                ElectricalResults.Remove(elresult);
                            }
                            ElectricalTests.Remove(eltest);
                        }
                        Tests.Remove(test);
                    }
                }
                if (tree.Images != null && tree.Images.Count > 0) {
                    TreeImages.RemoveRange(tree.Images);
                }
                if (tree.Values != null && tree.Values.Count > 0) {
                    TreeValues.RemoveRange(tree.Values);
                }
                Trees.Remove(tree);
            }
        }

        public List<Test> TestList() {
            return Tests.ToList();
        }

        /// <summary>
        /// Returns field names for a type. Tree and Test get fixed names, TreeValue gets the
        /// distinct stored Key values, and ElectricalTest gets the distinct Type values. Any other
        /// type gives an empty list, and the two database-backed cases query on every call.
        /// </summary>
        public List<string> GetDatabaseFiledsByType(Type type) {
            List<string> result = new List<string>();
            if (typeof(Tree) == type) {
                result.Add("Localization");
                result.Add("AddDate");
                result.Add("ReTestDate");
            }
            if (typeof(TreeValue) == type) {
                List<string> keys = TreeValues.Select(t => t.Key).Distinct().ToList();
                if (result != null && keys.Count > 0) result.AddRange(keys);
            }
            if (typeof(Test) == type) {
                result.Add("Evaluation");
                result.Add("TestingDevice");
                result.Add("Inspector");
                result.Add("Date");
            }
            if (typeof(ElectricalTest) == type) {
                List<string> keys = ElectricalTests.Select(t => t.Type).Distinct().ToList();
                if (keys != null && keys.Count > 0) result.AddRange(keys);
            }
            return result;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Runs a query on every read and returns the first Customer-type node, or null.
        /// OnCustomerResourcesFreeRequest compares this node's ShortName.
        /// </summary>
        public Tree Customer {
            get { return Trees.Where(t => t.Type == TreeType.Customer).FirstOrDefault(); }
        }

        /// <summary>
        /// Closes and reopens the context's connection with a 300 ms pause in between. Entities
        /// already tracked are kept as they are.
        /// </summary>
        public void Refresh() {
            Database.Connection.Close();
            System.Threading.Thread.Sleep(300);
            Database.Connection.Open();
        }

        /// <summary>
        /// Loads every Tree row on each read.
        /// </summary>
        public List<Tree> Nodes {
            get {
                return Trees.ToList();
            }
        }

        /// <summary>
        /// Returns Device nodes plus those UserDefined nodes whose template, looked up by
        /// TemplateId in the settings context, has type TreeFiledSetForDevice. A UserDefined node
        /// with no matching template is left out, and one template query runs per UserDefined node.
        /// </summary>
        public List<Tree> Devices {
            get {
                List<Tree> result = Trees.Where(t => t.Type == TreeType.Device).ToList();
                List<Tree> containers = new List<Tree>();
                if (result == null) {
                    result = new List<Tree>();
                }
                containers = Trees.Where(t => t.Type == TreeType.UserDefined).ToList();
                if (containers != null && containers.Count > 0) {
                    foreach (Tree node in containers) {
                        Template template = ZalraNiaSettings.SettingsContext.Templates
                                                .Where(t => t.Id == node.TemplateId).FirstOrDefault();
                        if (template != null) {
                            if (template.Type == TemplateType.TreeFiledSetForDevice) {
                                result.Add(node);
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Applies the same rule as Devices for containers: Building, Customer and Object nodes,
        /// plus UserDefined nodes whose template type is TreeFiledSetForContainer.
        /// </summary>
        public List<Tree> ContainerItems {
            get {
                List<Tree> result = Trees.Where(t => t.Type == TreeType.Building
                                                || t.Type == TreeType.Customer
                                                || t.Type == TreeType.Object).ToList();
                if (result == null) {
                    result = new List<Tree>();
                }
                List<Tree> containers = new List<Tree>();
                containers = Trees.Where(t => t.Type == TreeType.UserDefined).ToList();
                if (containers != null && containers.Count > 0) {
                    foreach (Tree node in containers) {
                        Template template = ZalraNiaSettings.SettingsContext.Templates
                                                .Where(t => t.Id == node.TemplateId).FirstOrDefault();
                        if (template != null) {
                            if (template.Type == TemplateType.TreeFiledSetForContainer) {
                                result.Add(node);
                            }
                        }
                    }
                }
                return result;
            }
        }

        #endregion Properties

        #region Search

        /// <summary>
        /// Starts search on a thread-pool task and returns that task for the caller to await.
        /// </summary>
        public Task<ObservableCollection<Tree>> Search(SearchSettings settings) {
            return Task.Factory.StartNew(() => search(settings));
        }

        /// <summary>
        /// The queries run on a second task that is waited for, so the returned collection is
        /// complete. Results are not de-duplicated. A node that matches several criteria appears
        /// more than once.
        /// </summary>
        private ObservableCollection<Tree> search(SearchSettings settings) {
            if (string.IsNullOrEmpty(settings.Phrase)) settings.Phrase = string.Empty;
            ObservableCollection<Tree> results = new ObservableCollection<Tree>();

            Task.Factory.StartNew(() => {
                // Each enabled criterion runs its own query and appends matches in this order:
                // short name, name, add date, test date, values. Phrase matching lower-cases both
                // sides, so case is ignored. Customer nodes are excluded in every branch.
                if (settings.IncludeId) {
                    List<Tree> data = Trees.Where(t =>
                                            t.Type != TreeType.Customer &&
                                            t.ShortName.ToLower().Contains(settings.Phrase.ToLower())).ToList();
                    if (data != null && data.Count > 0) {
                        foreach (var item in data) {
                            results.Add(item);
                        }
                    }
                }

                if (settings.IncludeName) {
                    List<Tree> data = Trees.Where(t =>
                                            t.Type != TreeType.Customer &&
                                            t.Name.ToLower().Contains(settings.Phrase.ToLower())).ToList();
                    if (data != null && data.Count > 0) {
                        foreach (var item in data) {
                            results.Add(item);
                        }
                    }
                }

                // Date ranges include both DateFrom and DateTo.
                if (settings.IncludeAddDate) {
                    List<Tree> data = Trees.Where(t =>
                                            t.Type != TreeType.Customer &&
                                            t.AddDate >= settings.DateFrom &&
                                            t.AddDate <= settings.DateTo).ToList();
                    if (data != null && data.Count > 0) {
                        foreach (var item in data) {
                            results.Add(item);
                        }
                    }
                }

                // IncludeSearchPrevious wins when both flags are set. Previous adds each node
                // owning a test dated in the range, once per such test. Next loads every test into
                // memory and keeps a test's node when its ReTestDate lies in the range, so a node
                // appears once per test it owns.
                if (settings.IncludeSearchDate) {
                    if (settings.IncludeSearchPrevious) {
                        var data = Tests
                            .Where(t => t.Date >= settings.DateFrom && t.Date <= settings.DateTo)
                            .ToList()
                            .Select(tt => tt.Parent);
                        if (data != null && data.Count() > 0) {
                            foreach (var item in data
                                            .Where(t => t != null && !(t.Type == TreeType.Customer))
                                            .ToList()) {
                                results.Add(item);
                            }
                        }
                    } else if (settings.IncludeSearchNext) {
                        var data = Tests
                            .ToList()
                            .Select(tt => tt.Parent);
                        if (data != null && data.Count() > 0) {
                            foreach (var item in data
                                            .Where(t => t != null && !(t.Type == TreeType.Customer))
                                            .ToList()) {
                                if (item.ReTestDate >= settings.DateFrom &&
                                item.ReTestDate <= settings.DateTo) {
                                    results.Add(item);
                                }
                            }
                        }
                    }
                }

                // Matches the phrase against stored values and adds the node owning each matching
                // value, once per value.
                if (settings.IncludeRestValues) {
                    var data = TreeValues
                                .Where(v => v.Value.ToLower().Contains(settings.Phrase.ToLower()))
                                .ToList()
                                .Select(vv => vv.Parent);
                    if (data != null && data.Count() > 0) {
                        foreach (var item in data
                                                .Where(t => t != null && !(t.Type == TreeType.Customer))
                                                .ToList()) {
                            results.Add(item);
                        }
                    }
                }
            }).Wait();

            return results;
        }

        /// <summary>
        /// Applies the same criteria as search, but on the calling thread and without a second
        /// task.
        /// </summary>
        private ObservableCollection<Tree> searchOnly(SearchSettings settings) {
            if (string.IsNullOrEmpty(settings.Phrase)) settings.Phrase = string.Empty;
            ObservableCollection<Tree> results = new ObservableCollection<Tree>();

            if (settings.IncludeId) {
                List<Tree> data = Trees.Where(t =>
                                        t.Type != TreeType.Customer &&
                                        t.ShortName.ToLower().Contains(settings.Phrase.ToLower())).ToList();
                if (data != null && data.Count > 0) {
                    foreach (var item in data) {
                        results.Add(item);
                    }
                }
            }

            if (settings.IncludeName) {
                List<Tree> data = Trees.Where(t =>
                                        t.Type != TreeType.Customer &&
                                        t.Name.ToLower().Contains(settings.Phrase.ToLower())).ToList();
                if (data != null && data.Count > 0) {
                    foreach (var item in data) {
                        results.Add(item);
                    }
                }
            }

            if (settings.IncludeAddDate) {
                List<Tree> data = Trees.Where(t =>
                                        t.Type != TreeType.Customer &&
                                        t.AddDate >= settings.DateFrom &&
                                        t.AddDate <= settings.DateTo).ToList();
                if (data != null && data.Count > 0) {
                    foreach (var item in data) {
                        results.Add(item);
                    }
                }
            }

            if (settings.IncludeSearchDate) {
                if (settings.IncludeSearchPrevious) {
                    var data = Tests
                        .Where(t => t.Date >= settings.DateFrom && t.Date <= settings.DateTo)
                        .ToList()
                        .Select(tt => tt.Parent);
                    if (data != null && data.Count() > 0) {
                        foreach (var item in data
                                        .Where(t => t != null && !(t.Type == TreeType.Customer))
                                        .ToList()) {
                            results.Add(item);
                        }
                    }
                } else if (settings.IncludeSearchNext) {
                    var data = Tests
                        .ToList()
                        .Select(tt => tt.Parent);
                    if (data != null && data.Count() > 0) {
                        foreach (var item in data
                                        .Where(t => t != null && !(t.Type == TreeType.Customer))
                                        .ToList()) {
                            if (item.ReTestDate >= settings.DateFrom &&
                            item.ReTestDate <= settings.DateTo) {
                                results.Add(item);
                            }
                        }
                    }
                }
            }

            if (settings.IncludeRestValues) {
                var data = TreeValues
                            .Where(v => v.Value.ToLower().Contains(settings.Phrase.ToLower()))
                            .ToList()
                            .Select(vv => vv.Parent);
                if (data != null && data.Count() > 0) {
                    foreach (var item in data
                                            .Where(t => t != null && !(t.Type == TreeType.Customer))
                                            .ToList()) {
                        results.Add(item);
                    }
                }
            }
            // Distinct drops repeats. The context hands back one tracked instance per row, so a
            // node matched by two criteria is the same object twice and is kept once.
            results = new ObservableCollection<Tree>(results.Distinct());
            return results;
        }

        #endregion Search

        #region Additonals

        /// <summary>
        /// Clears the cached connection before the base disposes the context and, since the context
        /// owns it, the SQLiteConnection.
        /// </summary>
        protected override void Dispose(bool disposing) {
            _connection = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// True when any node has exactly this ShortName and Type. The comparison runs in the
        /// database query.
        /// </summary>
        private bool NodeExists(TreeType Type, string ShortName) {
            return Trees.Where(t => t != null && t.ShortName == ShortName
                                                    && t.Type == Type).FirstOrDefault() != null;
        }

        /// <summary>
        /// Builds the next short name as a translated prefix for the type plus a number. With
        /// prefix "Dev" and no node yet, the result is "Dev1". If the latest node by AddDate is
        /// "AB123", its trailing 123 becomes 124, giving "Dev124", or "Dev125" if that already
        /// exists, so the old prefix is not kept. If the latest name does not end in a digit, the
        /// number is the count of nodes of that type plus one, raised until free.
        /// </summary>
        public string GenerateUniqueIdForNode(TreeType NodeType) {
            // Read last added tree fieldset
            Tree _last = Trees.Where(t => t != null && t.Type == NodeType)
                            .OrderByDescending(t => t.AddDate).FirstOrDefault();
            string id = string.Empty;
            string defaultId = ZalraNiaSettings.Lang.ReadValue("Translations", NodeType.ToString());
            if (string.IsNullOrEmpty(defaultId)) defaultId = string.Empty;
            if (_last == null) {
                id = defaultId + 1.ToString();
                return id;
            }
            // Get number on end of string, for example 123 in "AB123"
            string _lastId = _last.ShortName;
            if (!string.IsNullOrEmpty(_lastId) && char.IsDigit(_lastId.Last())) {
                // Walks the name from the end and collects digits until the first non-digit, which
                // yields them reversed, "321" for "AB123". The next loop reverses them back.
                foreach (char c in _lastId.Reverse()) {
                    if (!char.IsDigit(c)) {
                        break;
                    }
                    id += c;
                }
                string number = "";
                foreach (char c in id.Reverse()) {
                    number += c;
                }
                // UInt64.Parse throws an OverflowException for a value above UInt64.MaxValue, and
                // the error is only logged.
                try {
                    UInt64 number2 = UInt64.Parse(number);
                    number2++;
                    id = defaultId + number2.ToString();
                    while (NodeExists(NodeType, id)) {
                        number2++;
                        id = defaultId + number2.ToString();
                    }
                } catch (Exception ex) {
                    Logger.LogError(ex);
                }
                return id;
            } else {
                // Example: three nodes of the type with prefix "Obj" give "Obj4". If Obj4 is
                // taken, "Obj5" is tried, and so on.
                int _nodes = Trees.Where(t => t != null && t.Type == NodeType).Count();
                _nodes++;
                id = defaultId + _nodes.ToString();
                while (NodeExists(NodeType, id)) {
                    _nodes++;
                    id = defaultId + _nodes.ToString();
                }
                return id;
            }
        }

        /// <summary>
        /// A short name is valid for Node when no node of the same Type uses it, or when the only
        /// node that does is Node itself, compared by Id. One other holder, or two or more holders,
        /// give false. Names are compared only within one Type, so the same name can exist under
        /// different Types.
        /// </summary>
        public bool IsIdValid(string ShortName, Tree Node) {
            List<Tree> items = Trees.Where(t => t != null
                                            && t.ShortName == ShortName
                                            && t.Type == Node.Type).ToList();
            if (items != null && items.Count == 1) {
                return items[0].Id == Node.Id;
            } else if (items == null || items.Count == 0) {
                return true;
            }
            return false;
        }

        public void SetColumnOrder(string name, int position) {
        }

        /// <summary>
        /// Loads the grid with its ColumnList in one query, and returns null when no grid has that
        /// GridId.
        /// </summary>
        public Grid GetGridWithColumns(string gridId) {
            return Grids.Include(x => x.ColumnList).Where(x => x.GridId == gridId).FirstOrDefault();
        }

        /// <summary>
        /// Synchronous counterpart to Search that returns de-duplicated results on the caller's
        /// thread.
        /// </summary>
        public ObservableCollection<Tree> SearchOnly(SearchSettings settings) {
            return searchOnly(settings);
        }

        #endregion Additonals
    }
}
#pragma warning restore 1591
