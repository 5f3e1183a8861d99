/*
 * Stores test procedures for meter models in a SQLite file and reads them back, filtered by the
 * model chosen at construction. A procedure row in Procedures owns two kinds of rows. Its
 * TestSetting rows, one per test, hold TES_Setting text that ApplicationSettingClass serializes
 * and reads. Its MeterMerge rows list the models it applies to. Open upgrades older files to
 * schema version 2 before any query, and every write runs inside a single flag-tracked transaction
 * on the shared connection. Merge compares two loaded procedures test by test to decide whether
 * they describe the same setup.
 */
using System;
using System.IO;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using PATDataLink.CommunicationHandlers;
using Pomocnicze;

namespace PAT815.ApplicationData
{
    /// <summary>
    /// Holds one connection from CreateNew or Open until Dispose. Every query and write method uses
    /// that field directly, so it must be called only after CreateNew or Open has set it.
    /// </summary>
    class PAT815_TestProcedures : IDisposable
    {
        /// <summary>
        /// Schema version this code writes into Config and expects after an upgrade.
        /// </summary>
        private const int currentVersion = 2;
        /// <summary>
        /// These names must match the table names written as literals in the SQL strings below,
        /// since most queries spell the tables out rather than using these constants.
        /// </summary>
        internal const string tableProcedureListName = "Procedures";
        internal const string tableTestSetting = "TestSetting";
        internal const string tableMeterMerge = "MeterMerge";

        /// <summary>
        /// Set by CreateNew or Open and shared by every query and by the transaction helpers.
        /// connectionClose closes it but keeps the object so connectionReOpen can reuse it, while
        /// Dispose drops it.
        /// </summary>
        private SQLiteConnection connection = null;
        /// <summary>
        /// Path of the database file. CreateNew overwrites it with its own argument, so a later
        /// Open targets that new path.
        /// </summary>
        private string currentFile = null;
        // ustawiany na podstawie typu wczytanego pliku konfiguracji
        xmlConfiguration.PAT8XX metetModel = xmlConfiguration.PAT8XX.PAT815;
        /// <summary>
        /// When false, BuildConnectionString appends query_only. The constructor without a
        /// readWrite argument passes false.
        /// </summary>
        private bool _readWrite;
        /// <summary>
        /// True between BeginTransaction and the matching Commit or Rollback. The helpers check it,
        /// so a second Begin is ignored and a Commit or Rollback with nothing open does nothing.
        /// </summary>
        private bool transactionIsOn;
        /// <summary>
        /// Setter only. It changes which procedures later queries return without reopening the
        /// file.
        /// </summary>
        private xmlConfiguration.PAT8XX MeterModel
        {
            set { metetModel = value; }
        }

        internal PAT815_TestProcedures(string file, xmlConfiguration.PAT8XX meter)
            : this(file, false, meter)
        {
        }

        /// <summary>
        /// Only stores the arguments; no file is touched until CreateNew or Open is called.
        /// </summary>
        internal PAT815_TestProcedures(string file, bool readWrite, xmlConfiguration.PAT8XX meter)
        {
            currentFile = file;
            _readWrite = readWrite;
            metetModel = meter;
        }

        /// <summary>
        /// Builds the string from currentFile, so currentFile must already hold the target path.
        /// The password entry is added only when password is true, which Open uses as its fallback
        /// for a protected file. Read-only mode appends query_only.
        /// </summary>
        private string BuildConnectionString(bool readWrite, bool password)
        {
            string retVal = "Data Source=" + currentFile + ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=MEMORY;" +
            "PRAGMA synchronous = OFF;" +
            "PRAGMA journal_mode = MEMORY;" +
            "PRAGMA encoding = \"UTF-8\";" +
                "PRAGMA locking_mode = EXCLUSIVE;";
            if (password)
                retVal += "Password=PLACEHOLDER_DB_PASSWORD;";
            if (!readWrite)
                retVal += "PRAGMA query_only = true;";
            return retVal;
        }

        /// <summary>
        /// Tworzy nowy plik
        /// </summary>
        internal bool CreateNew(string fileName)
        {
            try
            {
                // The field is overwritten first so that the connection string built below points
                // at the new file.
                currentFile = fileName;
                // An existing file is deleted, so CreateNew always starts from an empty database
                // rather than adding tables to an old one.
                if (File.Exists(currentFile))
                    File.Delete(currentFile);
                connection = new SQLiteConnection(BuildConnectionString(_readWrite, false));
                // The directory must exist before connection.Open, because that is when SQLite
                // creates the file.
                if (!Directory.Exists(Path.GetDirectoryName(currentFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(currentFile));
                connection.Open();
                if (!CreateStructure())
                    return false;
                // Runs VACUUM on the freshly built file. Any transaction still open is committed
                // first.
                Defragmentacja();
                return true;
            }
            catch (Exception e)
            {
                // Failures such as an undeletable file or an invalid path are logged and reported
                // as false.
                Logger.WriteError(e.Message);
            }
            return false;
        }

        internal bool Open()
        {
            try
            {
                // A missing file returns false rather than being created, unlike CreateNew.
                if (!File.Exists(currentFile))
                    return false;
                connection = new SQLiteConnection(BuildConnectionString(_readWrite, false));
                // The first attempt uses no password. If opening throws, the file is treated as
                // password protected and reopened with the password.
                try
                {
                    connection.Open();
                }
                catch (Exception)
                {
                    connection = new SQLiteConnection(BuildConnectionString(_readWrite, true));
                    connection.Open();
                    // ChangePassword with an empty string removes the protection from the file, so
                    // later opens succeed on the first, password-free attempt.
                    connection.ChangePassword(string.Empty);
                }
                // Opening succeeds only if the schema is at currentVersion or can be brought to
                // it. A file that already stores a version above 2 makes Open return false.
                return UpdateAutoprocedure();
            }
            catch (Exception e)
            {
                Logger.WriteError(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the FileVersion value from Config. A value that is not a number gives 0 (the
        /// toInt default). A missing key or a failed query gives -1, for example on a file with no
        /// Config table. UpdateAutoprocedure treats both 0 and -1 as old files.
        /// </summary>
        private int getFileVersion()
        {
            SQLiteCommand comand = null;
            try
            {
                comand = new SQLiteCommand();
                comand.Connection = connection;
                comand.CommandText = "SELECT `CON_Value` FROM `Config` WHERE (`CON_Key`='FileVersion')";
                // ExecuteScalar returns null when no Config row has the key, which falls through
                // to -1.
                object retVal = comand.ExecuteScalar();
                if (retVal != null)
                {
                    return retVal.ToString().toInt(0);
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e.Message);
            }
            finally
            {
                if (comand != null)
                {
                    comand.Dispose();
                    comand = null;
                }
            }
            return -1;
        }

        private bool ColumnExists(string table, string column)
        {
            SQLiteCommand comand = null;
            SQLiteDataReader reader = null;
            try
            {
                comand = new SQLiteCommand();
                comand.Connection = connection;
                comand.CommandText = "PRAGMA table_info('" + table + "')";
                reader = comand.ExecuteReader();
                while (reader.Read())
                {
                    if (reader["name"].ToString() == column)
                        return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The reader is closed before its command is disposed, on every path including the
                // early return true.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
                if (comand != null)
                {
                    comand.Dispose();
                    comand = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the key by deleting every row with it and inserting one, so Config ends with
        /// exactly one row per key even if duplicates existed. It reuses the caller's command, so
        /// it joins whatever transaction is open on the connection.
        /// </summary>
        private void UpdateConfig(SQLiteCommand cmd, string key, string value)
        {
            cmd.CommandText = "DELETE FROM `Config` WHERE (`CON_Key`='" + key + "')";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "INSERT INTO `Config` (`CON_Key`,`CON_Value`) VALUES ('" + key + "','" + value + "')";
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Errors are swallowed here, which is why UpdateAutoprocedure reads the version back after
        /// committing instead of trusting this call.
        /// </summary>
        private void setCurrentFileVersion()
        {
            SQLiteCommand comand = null;
            try
            {
                comand = new SQLiteCommand();
                comand.Connection = connection;
                UpdateConfig(comand, "FileVersion", currentVersion.ToString());
            }
            catch (Exception)
            {
            }
            finally
            {
                if (comand != null)
                {
                    comand.Dispose();
                    comand = null;
                }
            }
        }

        /// <summary>
        /// Upgrades an opened file in place. Example: a file storing FileVersion 1, or none at all
        /// (read as -1), enters the upgrade branch. PRO_MultiBoxMode is added if absent,
        /// FileVersion is rewritten to 2, and the method returns true once the re-read version
        /// equals 2. A file storing 3 skips the branch and returns false.
        /// </summary>
        private bool UpdateAutoprocedure()
        {
            try
            {
                int version = getFileVersion();
                if (version == currentVersion)
                    return true;
                SQLiteCommand comand = null;
                if (version <= 1)
                {
                    // ALTER TABLE and the version update are grouped so that a failure in either
                    // rolls both back, leaving the file at its old version.
                    BeginTransaction();
                    try
                    {
                        comand = new SQLiteCommand();
                        comand.Connection = connection;

                        // The check makes the step repeatable. Files created by CreateStructure
                        // already have the column, and ALTER TABLE ADD COLUMN fails on a duplicate
                        // column name.
                        if (!ColumnExists(tableProcedureListName, "PRO_MultiBoxMode"))
                        {
                            comand.CommandText = "ALTER TABLE `Procedures` ADD COLUMN `PRO_MultiBoxMode` INTEGER;";
                            comand.ExecuteNonQuery();
                        }
                        setCurrentFileVersion();
                        CommitTransaction();
                    }
                    catch (Exception)
                    {
                        RollBackTransaction();
                        return false;
                    }
                    finally
                    {
                        if (comand != null)
                        {
                            comand.Dispose();
                            comand = null;
                        }
                    }
                    // Re-reads the stored value. setCurrentFileVersion hides its own errors, so
                    // this confirms the write actually landed before reporting success.
                    version = getFileVersion();
                }

                if (version == currentVersion)
                    return true;
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Builds the four tables used by this class. Column order matters because the readers
        /// fetch columns by position: Procedures 0 ID, 1 short name, 2 name, 3 description, and
        /// TestSetting 2 TES_Name, 3 TES_Setting. FileVersion is written as soon as Config exists,
        /// so new files start at currentVersion and Open never upgrades them.
        /// </summary>
        private bool CreateStructure()
        {
            try
            {
                string query = "CREATE TABLE IF NOT EXISTS `Config` (" +
                        "CONk_1_ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
                        "CON_Key TEXT," +
                        "CON_Value TEXT);";
                SQLiteCommand cmd = new SQLiteCommand(connection);
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
                UpdateConfig(cmd, "FileVersion", currentVersion.ToString());

                query = "CREATE TABLE IF NOT EXISTS `Procedures` (" +
                        "PROk_1_ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
                        "PRO_ShortName TEXT," +
                        "PRO_Name TEXT," +
                        "PRO_Description TEXT," +
                        "PRO_LastUse DateTime," +
                        "PRO_MultiBoxMode INTEGER);";
                cmd = new SQLiteCommand(connection);
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                // MeterMerge holds one row per procedure and model name, so a procedure linked to
                // three models has three rows.
                query = "CREATE TABLE IF NOT EXISTS `MeterMerge`(" +
                        "METk_1_ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
                        "MET_Name VARCHAR(50) NOT NULL," +
                        "PRO_ID INTEGER NOT NULL)";
                cmd = new SQLiteCommand(connection);
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                // Each TestSetting row stores one test's type name and serialized settings, tied
                // to its procedure through PRO_ID.
                query = "CREATE TABLE IF NOT EXISTS `TestSetting` (" +
                        "TESk_1_ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
                        "PRO_ID INTEGER," +
                        "TES_Name TEXT," +
                        "TES_Setting TEXT);";
                cmd = new SQLiteCommand(connection);
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteError("PAT815_Settings.CreateStructure:" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Rozpoczecie TRANSAKCJI
        /// </summary>

        private void BeginTransaction()
        {
            // Only one transaction exists at a time. A call while one is open is ignored, so
            // nested callers share the outer transaction, and the first Commit or Rollback ends it
            // for all of them.
            if (!transactionIsOn)
            {
                SQLiteCommand cmd = new SQLiteCommand("BEGIN TRANSACTION", connection);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                transactionIsOn = true;
            }

        }
        /// <summary>
        /// Zatwierdzanie transakcji
        /// </summary>
        private void CommitTransaction()
        {
            // COMMIT is issued only when the flag is set. This lets Defragmentacja and
            // DeleteProcedure call it unconditionally without SQLite complaining that no
            // transaction is active.
            if (transactionIsOn)
            {
                SQLiteCommand cmd = new SQLiteCommand("COMMIT TRANSACTION", connection);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                transactionIsOn = false;
            }
        }
        /// <summary>
        /// Wycofanie transakcji
        /// </summary>
        private void RollBackTransaction()
        {
            // The flag is cleared after a rollback, so a following CommitTransaction, as in
            // DeleteProcedure, does nothing.
            if (transactionIsOn)
            {
                SQLiteCommand cmd = new SQLiteCommand("ROLLBACK TRANSACTION", connection);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                transactionIsOn = false;
            }
        }

        /// <summary>
        /// Wykonuje defragmentację bazy danych
        /// </summary>
        public void Defragmentacja()
        {
            try
            {
                // Without a connection there is nothing to compact, so Dispose after a failed Open
                // does no database work here.
                if (connection != null)
                {
                    // SQLite cannot run VACUUM inside a transaction, so any open one is committed
                    // first. A pending change is therefore saved, not discarded, when this runs.
                    CommitTransaction();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.CommandText = "VACUUM;";
                    cmd.Connection = connection;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                Logger.WriteError("bazaDanychClass.Defragmentacja:" + e.Message);
            }
        }

        ///////////////////////////////////////////////////////////////////
        // Operations on PROCEDURES

        /// <summary>
        /// Zwraca listę procedur
        /// </summary>
        /// <returns>Tablica procedur</returns>
        internal Procedure[] Procedure_GetList(string filter)
        {
            // Returns an empty array, never null, when nothing matches or the query fails; errors
            // are logged.
            SQLiteCommand comand = new SQLiteCommand();
            SQLiteDataReader reader = null;
            List<Procedure> procedureList = new List<Procedure>();
            try
            {
                comand.Connection = connection;
                StringBuilder sb = new StringBuilder();


                // PAT815 lists every procedure. Other models list only procedures that have a
                // MeterMerge row for their name, and DISTINCT collapses duplicate links into one
                // row.
                if (metetModel == xmlConfiguration.PAT8XX.PAT815)
                {
                    sb.Append("SELECT * FROM [Procedures]");
                }
                else
                {
                    sb.Append("SELECT DISTINCT [Procedures].* FROM [MeterMerge]");
                    sb.Append("JOIN [Procedures] ON [Procedures].PROk_1_ID = [MeterMerge].PRO_ID");
                    sb.Append(" WHERE [MeterMerge].MET_Name = '" + metetModel.ToString() + "'");
                }

                if (!string.IsNullOrEmpty(filter))
                {
                    // The keyword depends on the branch above: the PAT815 query has no WHERE yet,
                    // while the joined query already filters by model, so the filter is added with
                    // AND. The filter is wrapped in % on both sides, so "rcd" becomes "%rcd%" and
                    // matches any short or full name containing it; SQLite LIKE ignores case for
                    // ASCII letters.
                    sb.Append((metetModel == xmlConfiguration.PAT8XX.PAT815 ? " WHERE " : " AND ") + "((" + "[Procedures].`PRO_ShortName` LIKE @PRO_ShortName) OR ([Procedures].`PRO_Name` LIKE @PRO_Name))");
                    comand.Parameters.Add("@PRO_ShortName", DbType.String);
                    comand.Parameters["@PRO_ShortName"].Value = "%" + filter + "%";
                    comand.Parameters.Add("@PRO_Name", DbType.String);
                    comand.Parameters["@PRO_Name"].Value = "%" + filter + "%";
                }
                sb.Append(" ORDER BY (" + "[Procedures].`PRO_ShortName`" + ")");
                comand.CommandText = sb.ToString();
                reader = comand.ExecuteReader();
                // Columns 0 to 3 are read by position in the order CreateStructure declares them.
                // The joined query selects [Procedures].*, so the positions match in both
                // branches.
                while (reader.Read())
                {
                    try
                    {
                        Procedure newProd = new Procedure();
                        newProd.ID = reader.GetInt64(0);
                        // GetString throws on a NULL value, and the inner catch then drops only
                        // that row. A procedure with a NULL name or description is therefore left
                        // out of the list without any log entry.
                        newProd.ShortName = reader.GetString(1);
                        newProd.Name = reader.GetString(2);
                        newProd.Description = reader.GetString(3);
                        // Read by column name. A NULL left by the upgrade becomes an empty string,
                        // for which toBool returns its default false.
                        newProd.MultiBoxMode = reader["PRO_MultiBoxMode"].ToString().toBool(false);
                        procedureList.Add(newProd);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteError("Procedure_GetList:" + e.Message);
            }
            finally
            {
                comand.Dispose();
                comand = null;
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
            }
            // The list is copied into an array before being cleared, so the returned array keeps
            // its contents.
            Procedure[] retVal = procedureList.ToArray();
            procedureList.Clear();
            procedureList = null;
            return retVal;
        }

        /// <summary>
        /// Zwraca szczegóły procedury
        /// </summary>
        internal Procedure Procedure_GetDetail(long ID)
        {
            // Loads a procedure in two steps: first the Procedures row, filtered by model as in
            // Procedure_GetList, then its TestSetting rows. It returns null when the ID is not
            // found or is not linked to the current non-PAT815 model. It also returns null when
            // either step throws, so a single bad test row hides the whole procedure.
            SQLiteDataReader reader = null;
            Procedure proc = null;
            try
            {
                // najpierw podstawowe informacje
                SQLiteCommand comand = new SQLiteCommand();
                comand.Connection = connection;
                if (metetModel == xmlConfiguration.PAT8XX.PAT815)
                {
                    comand.CommandText = "SELECT * FROM `Procedures` WHERE `PROk_1_ID` =" + ID.ToString();
                }
                else
                {
                    comand.CommandText = "SELECT DISTINCT [Procedures].* FROM [MeterMerge]";
                    comand.CommandText += "JOIN [Procedures] ON [Procedures].PROk_1_ID = [MeterMerge].PRO_ID";
                    comand.CommandText += " WHERE [MeterMerge].MET_Name = '" + metetModel.ToString() + "' AND";
                    comand.CommandText += " [MeterMerge].PRO_ID = " + ID.ToString();
                }
                reader = comand.ExecuteReader();
                // Only the first row is used. The primary key match or the DISTINCT join yields at
                // most one row.
                if (reader.Read())
                {
                    proc = new Procedure();
                    proc.ID = reader.GetInt64(0);
                    proc.ShortName = reader.GetString(1);
                    proc.Name = reader.GetString(2);
                    proc.Description = reader.GetString(3);
                    proc.MultiBoxMode = reader["PRO_MultiBoxMode"].ToString().toBool(false);
                }
                comand.Dispose();
                comand = null;
            }
            catch (Exception e)
            {
                Logger.WriteError("Procedure_GetList:" + e.Message);
                proc = null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
            }
            if (proc != null)
            {
                try
                {
                    SQLiteCommand comand2 = new SQLiteCommand();
                    comand2.Connection = connection;
                    comand2.CommandText = "SELECT * FROM `TestSetting` WHERE `PRO_ID` =" + proc.ID.ToString();
                    reader = comand2.ExecuteReader();
                    while (reader.Read())
                    {
                        TestParameter test = new TestParameter();

                        // Parsing ignores case. An unknown type name throws, which sends control
                        // to the catch and nulls the whole result.
                        test.typ = (CommunicationHandler.MeasurementType)Enum.Parse(typeof(CommunicationHandler.MeasurementType), reader.GetString(2), true);
                        object settingObj = reader.GetString(3);
                        if (settingObj is string)
                        {
                            // CreateSpecyficSetting supplies a settings object of the concrete
                            // class for this test type, and DeserializeDefaultSetting fills it
                            // from the stored text. Merge later relies on this concrete class when
                            // it casts.
                            test.setting = ApplicationSettingClass.DeserializeDefaultSetting((string)settingObj, ApplicationSettingClass.CreateSpecyficSetting(test.typ));
                        }
                        // Tests are appended in the order SQLite returns the rows, which becomes
                        // their position in configuration.
                        proc.configuration.Add(test);
                    }
                    comand2.Dispose();
                    comand2 = null;

                }
                catch (Exception e)
                {
                    Logger.WriteError("Procedure_GetList:" + e.Message);
                    proc = null;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                        reader = null;
                    }
                }
            }
            return proc;
        }

        /// <summary>
        /// Looks up by short name through a bound parameter instead of by ID. When several
        /// procedures share the short name, the first row returned is used. Unlike
        /// Procedure_GetDetail, a failure while reading test settings is only logged: the procedure
        /// is still returned with the tests read before the failure.
        /// </summary>
        internal Procedure Procedure_GetDetailWithCode(string code)
        {
            SQLiteDataReader reader = null;
            Procedure proc = null;
            try
            {
                // najpierw podstawowe informacje
                SQLiteCommand comand = new SQLiteCommand();
                comand.Connection = connection;
                if (metetModel == xmlConfiguration.PAT8XX.PAT815)
                {
                    comand.CommandText = "SELECT * FROM `Procedures` WHERE `PRO_ShortName` =@PRO_ShortName;";
                    comand.Parameters.Add("@PRO_ShortName", DbType.String).Value = code;
                }
                else
                {
                    comand.CommandText = "SELECT DISTINCT [Procedures].* FROM [MeterMerge]";
                    comand.CommandText += "JOIN [Procedures] ON [Procedures].PROk_1_ID = [MeterMerge].PRO_ID";
                    comand.CommandText += " WHERE [MeterMerge].MET_Name = '" + metetModel.ToString() + "' AND";
                    comand.CommandText += "[Procedures].PRO_ShortName=@PRO_ShortName";
                    comand.Parameters.Add("@PRO_ShortName", DbType.String).Value = code;
                }
                reader = comand.ExecuteReader();
                if (reader.Read())
                {
                    proc = new Procedure();
                    proc.ID = reader.GetInt64(0);
                    proc.ShortName = reader.GetString(1);
                    proc.Name = reader.GetString(2);
                    proc.Description = reader.GetString(3);
                }
            }
            catch (Exception e)
            {
                Logger.WriteError("Procedure_GetList:" + e.Message);
                proc = null;
            }
            // Cleanup sits after the catch rather than in a finally. It still runs on error
            // because the catch does not rethrow.
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
            if (proc != null)
            {
                try
                {
                    SQLiteCommand comand2 = new SQLiteCommand();
                    comand2.Connection = connection;
                    comand2.CommandText = "SELECT * FROM `TestSetting` WHERE `PRO_ID` =" + proc.ID.ToString();
                    reader = comand2.ExecuteReader();
                    while (reader.Read())
                    {
                        TestParameter test = new TestParameter();

                        test.typ = (CommunicationHandler.MeasurementType)Enum.Parse(typeof(CommunicationHandler.MeasurementType), reader.GetString(2), true);
                        long dbId = reader.GetInt64(1);
                        object settingObj = reader.GetString(3);
                        test.setting = ApplicationSettingClass.DeserializeDefaultSetting((string)settingObj, ApplicationSettingClass.CreateSpecyficSetting(test.typ));
                        proc.configuration.Add(test);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteError("Procedure_GetList:" + e.Message);
                }
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
            }
            return proc;
        }

        /// <summary>
        /// Returns the models a procedure is linked to. Column 1 is MET_Name. Names that are not
        /// defined PAT8XX values under a case-sensitive check are skipped rather than failing. On
        /// an error the partial list is cleared, so the caller gets an empty array.
        /// </summary>
        internal xmlConfiguration.PAT8XX[] Procedure_GetMeterMerged(long ID)
        {
            SQLiteDataReader reader = null;
            List<xmlConfiguration.PAT8XX> retVal = new List<xmlConfiguration.PAT8XX>();
            try
            {
                SQLiteCommand comand2 = new SQLiteCommand();
                comand2.Connection = connection;
                comand2.CommandText = "SELECT * FROM [MeterMerge] WHERE `PRO_ID`=" + ID.ToString();
                reader = comand2.ExecuteReader();
                while (reader.Read())
                {
                    if (Enum.IsDefined(typeof(xmlConfiguration.PAT8XX), reader.GetString(1)))
                    {
                        retVal.Add((xmlConfiguration.PAT8XX)Enum.Parse(typeof(xmlConfiguration.PAT8XX), reader.GetString(1), false));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteError("Procedure_GetDetailWithCode:" + e.Message);
                retVal.Clear();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Zapisuje nowę procedurę
        /// </summary>
        internal long AddNewProcedure(Procedure newProcedure, xmlConfiguration.PAT8XX[] meterMerge)
        {
            // Returns the new row ID on success, or a negative code after rolling back: -99 when
            // the procedure row is not inserted, -97 when a model link is not, -98 when a test row
            // is not, and -100 on any exception. AUTOINCREMENT IDs start at 1, so any result above
            // zero means success.
            BeginTransaction();
            try
            {
                SQLiteCommand comand = new SQLiteCommand();
                comand.Connection = connection;
                comand.CommandText = "INSERT INTO `Procedures`(`PRO_ShortName`,`PRO_Name`,`PRO_Description`,`PRO_LastUse`,`PRO_MultiBoxMode`) VALUES (@PRO_ShortName,@PRO_Name,@PRO_Description,@PRO_LastUse,@PRO_MultiBoxMode);";
                comand.Parameters.Add("@PRO_ShortName", DbType.String).Value = newProcedure.ShortName;
                comand.Parameters.Add("@PRO_Name", DbType.String).Value = newProcedure.Name;
                comand.Parameters.Add("@PRO_Description", DbType.String).Value = newProcedure.Description;
                // PRO_LastUse is set to the current local time here only; UpdateProcedure leaves
                // it unchanged.
                comand.Parameters.Add("@PRO_LastUse", DbType.DateTime).Value = DateTime.Now;
                comand.Parameters.Add("@PRO_MultiBoxMode", DbType.Boolean).Value = newProcedure.MultiBoxMode;
                int n = comand.ExecuteNonQuery();
                if (n == 0)
                {
                    RollBackTransaction();
                    return (-99);
                }
                comand.Parameters.Clear();
                // last_insert_rowid reports the rowid of the most recent insert on this
                // connection. It must run right after the Procedures insert and before any
                // MeterMerge insert.
                comand.CommandText = "SELECT last_insert_rowid();";
                object newId = comand.ExecuteScalar();
                // SQLite returns the rowid as a 64-bit integer, boxed as long. If the scalar is
                // anything else, no links or tests are inserted, and the method commits and
                // returns the ID the object already had.
                if (newId is long)
                {
                    newProcedure.ID = (long)newId;
                    // A null meterMerge array throws inside the try, which rolls back and returns
                    // -100.
                    for (int i = 0; i < meterMerge.Length; i++)
                    {
                        comand.CommandText = "INSERT INTO `MeterMerge`(`MET_Name`,`PRO_ID`) VALUES (@MET_Name, @PRO_ID);";
                        comand.Parameters.Add("@MET_Name", DbType.String).Value = meterMerge[i].ToString();
                        comand.Parameters.Add("@PRO_ID", DbType.Int64).Value = newProcedure.ID;
                        n = comand.ExecuteNonQuery();
                        comand.Parameters.Clear();
                        if (n == 0)
                        {
                            RollBackTransaction();
                            return (-97);
                        }
                    }
                    for (int i = 0; i < newProcedure.configuration.Count; i++)
                    {
                        comand.CommandText = "INSERT INTO `TestSetting`(`PRO_ID`,`TES_Name`, `TES_Setting`) VALUES (@PRO_ID,@TES_Name,@TES_Setting);";
                        comand.Parameters.Add("@PRO_ID", DbType.Int64).Value = newProcedure.ID;
                        // TES_Name receives the test type bound as a string. Procedure_GetDetail
                        // parses this text back with Enum.Parse, and UpdateAllVisualTest matches
                        // it by name.
                        comand.Parameters.Add("@TES_Name", DbType.String).Value = newProcedure.configuration[i].typ;
                        string value = ApplicationSettingClass.SerializeDefaulSettng(newProcedure.configuration[i].setting);
                        comand.Parameters.Add("@TES_Setting", DbType.String).Value = value;
                        n = comand.ExecuteNonQuery();
                        // The parameters are cleared here, as in the meter loop, so each test
                        // row binds its own values.
                        comand.Parameters.Clear();
                        if (n == 0)
                        {
                            RollBackTransaction();
                            return (-98);
                        }
                    }
                }
            }
            catch
            {
                RollBackTransaction();
                return (-100);
            }
            CommitTransaction();
            return (newProcedure.ID);
        }

        /// <summary>
        /// Uaktualnia procedure
        /// </summary>
        internal bool UpdateProcedure(Procedure newVersion, xmlConfiguration.PAT8XX[] meterMerge)
        {
            // Rewrites a procedure in one transaction. Its row is updated in place, then its model
            // links and test rows are deleted and reinserted from the arguments, so the stored
            // lists end up exactly as passed and in the same order. It returns false with
            // everything rolled back if an insert affects no row or anything throws.
            BeginTransaction();
            try
            {
                SQLiteCommand comand = new SQLiteCommand();
                comand.Connection = connection;
                comand.CommandText = "UPDATE `Procedures` SET `PRO_ShortName`=@PRO_ShortName,`PRO_Name`=@PRO_Name,`PRO_Description`=@PRO_Description,`PRO_MultiBoxMode`=@PRO_MultiBoxMode WHERE `PROk_1_ID`=" + newVersion.ID.ToString() + ";";
                comand.Parameters.Add("@PRO_ShortName", DbType.String).Value = newVersion.ShortName;
                comand.Parameters.Add("@PRO_Name", DbType.String).Value = newVersion.Name;
                comand.Parameters.Add("@PRO_Description", DbType.String).Value = newVersion.Description;
                comand.Parameters.Add("@PRO_MultiBoxMode", DbType.Boolean).Value = newVersion.MultiBoxMode;
                // The affected row count is not checked, so an ID with no Procedures row still
                // receives fresh links and test rows.
                comand.ExecuteNonQuery();
                comand.Parameters.Clear();

                comand.CommandText = "DELETE FROM `MeterMerge` WHERE `PRO_ID`=" + newVersion.ID.ToString();
                comand.ExecuteNonQuery();

                for (int i = 0; i < meterMerge.Length; i++)
                {
                    comand.CommandText = "INSERT INTO `MeterMerge`(`MET_Name`,`PRO_ID`) VALUES (@MET_Name, @PRO_ID);";
                    comand.Parameters.Add("@MET_Name", DbType.String).Value = meterMerge[i].ToString();
                    comand.Parameters.Add("@PRO_ID", DbType.Int64).Value = newVersion.ID;
                    int n = comand.ExecuteNonQuery();
                    comand.Parameters.Clear();
                    if (n == 0)
                    {
                        RollBackTransaction();
                        return false;
                    }
                }

                comand.Parameters.Clear();
                // The old test rows are removed before reinsertion, so tests dropped from
                // newVersion.configuration disappear from the file.
                comand.CommandText = "DELETE FROM `TestSetting` WHERE `PRO_ID`=" + newVersion.ID.ToString();
                comand.ExecuteNonQuery();
                for (int i = 0; i < newVersion.configuration.Count; i++)
                {
                    comand.CommandText = "INSERT INTO `TestSetting`(`PRO_ID`,`TES_Name`,`TES_Setting`) VALUES (@PRO_ID,@TES_Name,@TES_Setting);";
                    comand.Parameters.Add("@PRO_ID", DbType.Int64).Value = newVersion.ID;
                    comand.Parameters.Add("@TES_Name", DbType.String).Value = newVersion.configuration[i].typ;
                    comand.Parameters.Add("@TES_Setting", DbType.String).Value = ApplicationSettingClass.SerializeDefaulSettng(newVersion.configuration[i].setting);
                    int n = comand.ExecuteNonQuery();
                    if (n == 0)
                    {
                        RollBackTransaction();
                        return false;
                    }
                    comand.Parameters.Clear();
                }
            }
            catch
            {
                RollBackTransaction();
                return false;
            }
            CommitTransaction();
            return true;
        }

        /// <summary>
        /// Uaktualnia Visual test dla wszystkich procedture
        /// </summary>
        internal bool UpdateAllVisualTest(TestParameter test)
        {
            // Writes the given settings into every VisualInspection test of every procedure,
            // whatever model the procedure belongs to, matching the type name without regard to
            // case. If no procedure has such a test, nothing changes and the result is false, the
            // same as on an error.
            BeginTransaction();
            try
            {
                SQLiteCommand comand = new SQLiteCommand();
                comand.Connection = connection;
                comand.CommandText = "UPDATE `TestSetting` SET `TES_Setting` =@TES_Setting WHERE `TES_Name`='VisualInspection' COLLATE NOCASE;";
                comand.Parameters.Add("@TES_Setting", DbType.String).Value = ApplicationSettingClass.SerializeDefaulSettng(test.setting);
                int n = comand.ExecuteNonQuery();
                if (n == 0)
                {
                    RollBackTransaction();
                    return false;
                }
                comand.Parameters.Clear();
                CommitTransaction();
                return true;
            }
            catch (Exception)
            {
                RollBackTransaction();
                return false;
            }
        }

        /// <summary>
        /// Kasuje procedure
        /// </summary>
        internal void DeleteProcedure(Procedure procedure)
        {
            // Removes child rows before the procedure row, so no TestSetting or MeterMerge row is
            // left pointing at a deleted ID. Deleting an unknown ID changes nothing. Failures are
            // not reported: the catch rolls back, and the final CommitTransaction then finds no
            // open transaction and does nothing.
            BeginTransaction();
            try
            {
                SQLiteCommand comand = new SQLiteCommand();
                comand.Connection = connection;
                comand.CommandText = "DELETE FROM `TestSetting` WHERE `PRO_ID`=" + procedure.ID.ToString();
                comand.ExecuteNonQuery();
                comand.Parameters.Clear();
                comand.CommandText = "DELETE FROM `MeterMerge` WHERE `PRO_ID`=" + procedure.ID.ToString();
                comand.ExecuteNonQuery();
                comand.CommandText = "DELETE FROM `Procedures` WHERE `PROk_1_ID`=" + procedure.ID.ToString();
                comand.ExecuteNonQuery();
                comand.Dispose();
                comand = null;
            }
            catch
            {
                RollBackTransaction();
            }
            CommitTransaction();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Compacts the file before closing, committing any open transaction, so Dispose takes
            // as long as a full VACUUM.
            Defragmentacja();

            if (connection != null)
            {
                connection.Close();
                connection = null;
            }

        }
        #endregion

        #region Connection

        /// <summary>
        /// Closes without discarding the connection object, so connectionReOpen can open it again.
        /// A missing or already closed connection makes this do nothing.
        /// </summary>
        public void connectionClose()
        {
            if ((connection != null) && (connection.State == ConnectionState.Open))
            {

                Defragmentacja();

                if (connection != null)
                {
                    connection.Close();
                }
            }

        }

        /// <summary>
        /// Closing first guarantees that the reopen starts from a closed state, and it also runs
        /// VACUUM. After Dispose the connection is null, so nothing is reopened.
        /// </summary>
        public void connectionReOpen()
        {
            connectionClose();
            if (connection != null && connection.State == ConnectionState.Closed)
            connection.Open();
        }

        #endregion

        /// <summary>
        /// In-memory copy of one Procedures row with its tests. Each test's position in
        /// configuration is the order in which tests are saved and in which Merge compares them.
        /// </summary>
        internal class Procedure : ICloneable, IDisposable
        {
            internal long ID = 0;
            private string shortName = "";

            public string ShortName
            {
                get { return shortName; }
                set { shortName = value; }
            }
            private string name = "";

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            internal string Description = "";
            internal bool MultiBoxMode = false;
            internal List<TestParameter> configuration = new List<TestParameter>();
            #region ICloneable Members

            /// <summary>
            /// The configuration list is new but holds the same TestParameter objects. Changing a
            /// test's setting through the clone also changes the original, while adding or removing
            /// tests does not.
            /// </summary>
            public object Clone()
            {
                Procedure newObj = new Procedure();
                newObj.Description = Description;
                newObj.ID = ID;
                newObj.name = name;
                newObj.shortName = shortName;
                newObj.MultiBoxMode = MultiBoxMode;
                if (this.configuration != null)
                {
                    TestParameter[] result = configuration.ToArray();
                    newObj.configuration = new List<TestParameter>(result);
                }

                return newObj;

            }

            #endregion
            #region IDisposable Members

            /// <summary>
            /// Clears the fields and the test list. configuration is checked for null, so a second
            /// call does not throw.
            /// </summary>
            public void Dispose()
            {
                ShortName = null;
                Name = null;
                Description = null;
                if (configuration != null)
                {
                    configuration.Clear();
                    configuration = null;
                }
            }

            #endregion
        }

        /// <summary>
        /// One test in a procedure: its type and its settings. The default setting is the base
        /// class; loading replaces it with the concrete subclass for typ, which the casts in Merge
        /// require.
        /// </summary>
        internal class TestParameter : IDisposable
        {
            internal CommunicationHandler.MeasurementType typ = CommunicationHandler.MeasurementType.Null;
            internal ApplicationSettingClass.defaultSettinTestParameter setting = new ApplicationSettingClass.defaultSettinTestParameter();
            #region IDisposable Members

            /// <summary>
            /// Only drops the reference to the settings; nothing else is released.
            /// </summary>
            public void Dispose()
            {
                setting = null;
            }

            #endregion
        }

        /// <summary>
        /// Bool=true -> mozna było połączyć
        /// </summary>
        public bool Merge(Procedure proc1, Procedure proc2)
        {
            // Decides, without changing either argument, whether two procedures are equivalent.
            // Names, short names and descriptions must match exactly, and the test counts must
            // agree after the VisualInspection adjustment. Each pair of tests at the same position
            // must also have the same type and equal values in the fields compared below.
            if (proc1.Name != proc2.Name)
                return false;
            if (proc1.ShortName != proc2.ShortName)
                return false;
            if (proc1.Description != proc2.Description)
                return false;

            int addCount1 = 0;// jesli procedura zawiera test Risf to w ustawieniach sa dwie ale na liscie pytan jest jedna
            for (int i = 0; i < proc1.configuration.Count; i++)
            {
                if (proc1.configuration[i].typ == CommunicationHandler.MeasurementType.VisualInspection)//2000 Ilość pytań
                {
                    addCount1--;
                    break;
                }
            }

            int addCount2 = 0; // jesli procedura zawiera test Risf to w ustawieniach sa dwie ale na liscie pytan jest jedna
            for (int i = 0; i < proc2.configuration.Count; i++)
            {
                if (proc2.configuration[i].typ == CommunicationHandler.MeasurementType.VisualInspection)//2000 Ilość pytań
                {
                    addCount2++;
                    break;
                }
            }

            // For example, with 5 tests in proc1 and VisualInspection only in proc1, proc2 must
            // have 4 tests. The positional loop below then stops at the end of the shorter list.
            if (proc1.configuration.Count + addCount1 + addCount2 != proc2.configuration.Count)
                return false;

            // Bounding by both counts keeps the index valid when the adjusted counts let the lists
            // differ in length.
            for (int i = 0; i < proc1.configuration.Count && i < proc2.configuration.Count; i++)
            {
                if (proc1.configuration[i].typ != proc2.configuration[i].typ)
                    return false;
                // BarCode and UsefulnessTest pass on their type alone, as does any type without a
                // case here. Each other case casts both settings to the concrete class for that
                // type, which throws InvalidCastException if a setting was not loaded as that
                // class.
                switch (proc1.configuration[i].typ)
                {
                    case CommunicationHandler.MeasurementType.BarCode:
                        // nie uwzżglenidnia
                        break;
                    case CommunicationHandler.MeasurementType.UsefulnessTest:
                        break;
                    case CommunicationHandler.MeasurementType.HV:
                        ApplicationSettingClass.defaultSettinTestParameterHV hv1 = (ApplicationSettingClass.defaultSettinTestParameterHV)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterHV hv2 = (ApplicationSettingClass.defaultSettinTestParameterHV)proc2.configuration[i].setting;
                        if (hv1.time != hv2.time)
                            return false;
                        if (hv1.limitI != hv2.limitI)
                            return false;
                        if (hv1.U != hv2.U)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.Idelta:
                        ApplicationSettingClass.defaultSettinTestParameterIdelta iDelta1 = (ApplicationSettingClass.defaultSettinTestParameterIdelta)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterIdelta iDelta2 = (ApplicationSettingClass.defaultSettinTestParameterIdelta)proc2.configuration[i].setting;
                        if (iDelta1.time != iDelta2.time)
                            return false;
                        if (iDelta1.limitI != iDelta2.limitI)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.IPE:
                        ApplicationSettingClass.defaultSettinTestParameterIPE iPE1 = (ApplicationSettingClass.defaultSettinTestParameterIPE)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterIPE iPE2 = (ApplicationSettingClass.defaultSettinTestParameterIPE)proc2.configuration[i].setting;
                        if (iPE1.time != iPE2.time)
                            return false;
                        if (iPE1.Limit != iPE2.Limit)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.Isub:
                        ApplicationSettingClass.defaultSettinTestParameterIsub iSub1 = (ApplicationSettingClass.defaultSettinTestParameterIsub)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterIsub iSub2 = (ApplicationSettingClass.defaultSettinTestParameterIsub)proc2.configuration[i].setting;
                        if (iSub1.time != iSub2.time)
                            return false;
                        if (iSub1.Limit != iSub2.Limit)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.It:
                        ApplicationSettingClass.defaultSettinTestParameterIt iT1 = (ApplicationSettingClass.defaultSettinTestParameterIt)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterIt iT2 = (ApplicationSettingClass.defaultSettinTestParameterIt)proc2.configuration[i].setting;
                        if (iT1.time != iT2.time)
                            return false;
                        if (iT1.Limit != iT2.Limit)
                            return false;
                        break;
                    // RCD compares the most fields: fuseTyp, Ia, Idn, phase and the four tax
                    // values must all match.
                    case CommunicationHandler.MeasurementType.RCD:
                        ApplicationSettingClass.defaultSettinTestParameterRCD rcd1 = (ApplicationSettingClass.defaultSettinTestParameterRCD)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterRCD rcd2 = (ApplicationSettingClass.defaultSettinTestParameterRCD)proc2.configuration[i].setting;
                        if (rcd1.fuseTyp != rcd2.fuseTyp)
                            return false;
                        if (rcd1.Ia != rcd2.Ia)
                            return false;
                        if (rcd1.Idn != rcd2.Idn)
                            return false;
                        if (rcd1.phase != rcd2.phase)
                            return false;
                        if (rcd1.tax05 != rcd2.tax05)
                            return false;
                        if (rcd1.tax1 != rcd2.tax1)
                            return false;
                        if (rcd1.tax2 != rcd2.tax2)
                            return false;
                        if (rcd1.tax5 != rcd2.tax5)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.Riso:
                        ApplicationSettingClass.defaultSettinTestParameterRISO riso1 = (ApplicationSettingClass.defaultSettinTestParameterRISO)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterRISO riso2 = (ApplicationSettingClass.defaultSettinTestParameterRISO)proc2.configuration[i].setting;
                        if (riso1.time != riso2.time)
                            return false;
                        if (riso1.limit != riso2.limit)
                            return false;
                        if (riso1.Uiso != riso2.Uiso)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.Rpe:
                        ApplicationSettingClass.defaultSettinTestParameterRPE rpe1 = (ApplicationSettingClass.defaultSettinTestParameterRPE)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterRPE rpe2 = (ApplicationSettingClass.defaultSettinTestParameterRPE)proc2.configuration[i].setting;
                        if (rpe1.I != rpe2.I)
                            return false;
                        if (rpe1.limitR != rpe2.limitR)
                            return false;
                        if (rpe1.time != rpe2.time)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.IClamp:
                        ApplicationSettingClass.defaultSettinTestParameterIClamp clamp1 = (ApplicationSettingClass.defaultSettinTestParameterIClamp)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterIClamp clamp2 = (ApplicationSettingClass.defaultSettinTestParameterIClamp)proc2.configuration[i].setting;
                        if (clamp1.limit != clamp2.limit)
                            return false;
                        if (clamp1.range != clamp2.range)
                            return false;
                        if (clamp1.time != clamp2.time)
                            return false;
                        break;
                    case CommunicationHandler.MeasurementType.iPower:
                        ApplicationSettingClass.defaultSettinTestParameterPower power1 = (ApplicationSettingClass.defaultSettinTestParameterPower)proc1.configuration[i].setting;
                        ApplicationSettingClass.defaultSettinTestParameterPower power2 = (ApplicationSettingClass.defaultSettinTestParameterPower)proc2.configuration[i].setting;
                        if (power1.time != power2.time)
                            return false;
                        break;
                }
            }
            // Reached only when every compared position matched.
            return true;
        }
    }
}
