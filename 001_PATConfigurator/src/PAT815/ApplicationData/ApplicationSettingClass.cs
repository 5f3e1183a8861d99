/*
 * Keeps application settings in a local SQLite file and holds them in memory between Open and
 * Dispose. Open resolves the file path, opens the connection, creates the schema for a new file or
 * migrates an existing one, and then loads every Settings row into a key-to-value buffer. The Get
 * and Set overloads read and write only that buffer, turning values into text and back. Suggestion
 * dictionaries and device types use their own tables: dictionaries are cached per name on first
 * use, while device types are queried directly. Dispose writes the buffer and the cached
 * dictionaries back inside transactions, vacuums the file and closes the connection, and nested
 * classes turn per-test default parameters into a delimited text form and back.
 */
#pragma warning disable 1591

using PAT815.Pomocnicze;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using PATDataLink.CommunicationHandlers;

namespace PAT815.ApplicationData
{
    public class ApplicationSettingClass : IDisposable
    {
        #region  ustawienia

        /// <summary>
        /// The FilePath setter appends this name to a directory. The fallback path in
        /// BuildConnectionString spells the same file name out itself, so changing this constant
        /// does not change that fallback.
        /// </summary>
        private const string filename = "settings.sqlite";
        /// <summary>
        /// Both formats are static and so shared by every instance. SetDataTimeFormat restores
        /// these exact literals when it is given null or empty text, so the defaults here and there
        /// must match.
        /// </summary>
        private static string _dataTimeFormat = "yyyy/MM/dd H:mm:ss";
        private static string _dataFormat = "yyyy/MM/dd";

        internal static string dataTimeFormat { get { return _dataTimeFormat; } }

        internal static string dataFormat { get { return _dataFormat; } }

        /// <summary>
        /// Each argument is handled on its own: null or empty restores the built-in pattern, and
        /// any other text is stored unchecked. For example, (null, "dd.MM.yyyy") resets the
        /// date-time format and sets only the date format.
        /// </summary>
        internal static void SetDataTimeFormat(string dataTimeFormat, string dataFormat)
        {
            if (string.IsNullOrEmpty(dataTimeFormat))
                _dataTimeFormat = "yyyy/MM/dd H:mm:ss";
            else
                _dataTimeFormat = dataTimeFormat;

            if (string.IsNullOrEmpty(dataFormat))
                _dataFormat = "yyyy/MM/dd";
            else
                _dataFormat = dataFormat;
        }

        /// <summary>
        /// BufforAll maps each stored SET_Key text back to a member by exact, case-sensitive name,
        /// and SaveBuffer writes key.ToString(). Renaming a member therefore leaves its old rows
        /// unread. Reordering members changes only their numeric values, not the stored text.
        /// </summary>
        public enum settingKey
        {
            /// <summary>
            /// Zero is the default value of the enum, so an uninitialised settingKey field holds
            /// NAN.
            /// </summary>
            NAN = 0,
            main_InterfaceLanguage,
            main_UnNetwork,
            main_ShowVoltageWorning,
            main_ShowTestedDeviceOffWorning,
            main_KeyboardOn,
            main_use106Un,
            main_ContinueAutoTest,
            main_userLogin,
            main_PIN,
            main_InterfaceVersionSetting,
            main_Printer_Use,
            main_Printer_AutoPrint,
            main_Printer_Logo,
            main_Printer_CustomLogo,
            main_Printer_LabelType,
            main_Printer_AutoDeviceLabel,
            main_Printer_AutoBigRCD,
            main_Printer_AutoIEC,
            main_Printer_LeftLine,
            main_Printer_RightLine,
            main_Printer_LeftRightLine,
            main_Printer_CloseWindowAfterPrinting,
            main_WorningNoSaveTestResults,
            main_AcceptLNSwapOnIEC,
            main_LoggerOn,
            main_SoundMessage,
            main_SuspendMode,
            main_WiFi_ON,
            main_AutoincrementationON,
            main_SaveLead,
            main_FlashAir_ON,
            main_FlashAir_SSID,
            main_FlashAir_Password,
            main_FlashAir_Directory,

            test_VisualInspection_Detail,
            testDefaultSetting_RPE,
            testDefaultSetting_Idelta,
            testDefaultSetting_IEC,
            testDefaultSetting_IEC_Complete,
            testDefaultSetting_IPE,
            testDefaultSetting_Isub,
            testDefaultSetting_It,
            testDefaultSetting_Power,
            testDefaultSetting_IClamp,
            testDefaultSetting_RCD,
            testDefaultSetting_RCDIEC,
            testDefaultSetting_RISO,
            testDefaultSetting_HV,
            testDefaultSetting_VisualTest,

            deviceEdit_defaultRetest,
            adminSetting_NormTag,
            WebSerwis_Enable,
            WebSerwis_Adres,
            WebSerwis_LastURL
        }

        #endregion ustawienia

        /// <summary>
        /// Written as the FileVersion row only when a new file is created. UpdateIfNeed decides
        /// what to migrate by inspecting columns, not by reading this number.
        /// </summary>
        private const int thisFileVersion = 1;
        /// <summary>
        /// Table names are joined into the SQL text inside backticks rather than passed as
        /// parameters. They are constants, so the names are fixed when the code is built.
        /// </summary>
        internal const string tableSettings = "Settings";
        internal const string tableDeviceTyps = "DeviceTyps";
        internal const string tableDictionary = "Dictionary";
        /// <summary>
        /// DictionaryAdd keeps each cached list at or below this count. Before appending a new
        /// value it removes items from the end of the list until one more fits.
        /// </summary>
        private const int dictionaryMaxCount = 1000;

        /// <summary>
        /// These are cached copies of four boolean settings. BufforAll refreshes them from the
        /// buffer, defaulting to true. They stay in step with the buffer only while these keys are
        /// changed through the properties below, not through Set directly.
        /// </summary>
        private bool keyboardScreenOn = true;
        private bool soundMessage = true;
        private bool autoIncrementON = true;
        private bool suspendMode = true;

        /// <summary>
        /// The setter updates the field and the buffer only; nothing reaches the file until
        /// SaveBuffer, which Dispose calls. Set dereferences bufferList, so this setter needs Open
        /// to have run BufforAll first.
        /// </summary>
        internal bool KeyboardScreenOn { get { return keyboardScreenOn; } set { keyboardScreenOn = value; Set(settingKey.main_KeyboardOn, value); } }
        internal bool SounMessage { get { return soundMessage; } set { soundMessage = value; Set(settingKey.main_SoundMessage, value); } }
        internal bool AutoIncrementON { get { return autoIncrementON; } set { autoIncrementON = value; Set(settingKey.main_AutoincrementationON, value); } }
        internal bool SuspendMode { get { return suspendMode; } set { suspendMode = value; Set(settingKey.main_SuspendMode, value); } }

        /// <summary>
        /// The field is static, so a path resolved by one instance is seen by all of them.
        /// BuildConnectionString fills it on first use and overwrites it whenever
        /// customPathToSettingFile is set.
        /// </summary>
        private static string filePath = null;

        /// <summary>
        /// Every query in the class shares this one connection. Open creates it, columnExists locks
        /// on it, and Dispose closes it and sets it to null.
        /// </summary>
        private SQLiteConnection connection = null;

        /// <summary>
        /// When non-empty, this value is taken as the full path to the file, not a directory.
        /// BuildConnectionString copies it into the static filePath on every call.
        /// </summary>
        internal string customPathToSettingFile = null;

        /// <summary>
        /// The setter takes a directory, adds a trailing backslash if one is missing, then appends
        /// the file name. For example, "C:\\App" becomes "C:\\App\\settings.sqlite". A null value
        /// throws at EndsWith.
        /// </summary>
        internal static string FilePath { set { filePath = value; if (!filePath.EndsWith("\\")) filePath += "\\"; filePath += filename; } }

        /// <summary>
        /// The constructor does no work. Open must succeed before any Get, Set, dictionary or
        /// device-type call, because those use connection and bufferList.
        /// </summary>
        internal ApplicationSettingClass()
        {
        }


        #region ObsĹuga bazy danych

        private class setingItem
        {
            public settingKey key;
            public object value;
            public bool mustSave;

            public setingItem(settingKey _key, object _value, bool isNew)
            {
                key = _key;
                value = _value;
                mustSave = isNew;
            }
        }

        /// <summary>
        /// This is the in-memory copy of the Settings table. Values are reader objects or strings
        /// written by Set, and Get turns any of them into text with ToString. The field stays null
        /// until BufforAll runs.
        /// </summary>
        private Dictionary<settingKey, object> bufferList = null;

        /// <summary>
        /// As a side effect, this resolves the static filePath: a custom path wins, an already set
        /// path is kept, and otherwise the application path plus DATA\settings.sqlite is used. Open
        /// reads filePath after calling this. The password flag only appends a Password entry.
        /// </summary>
        private string BuildConnectionString(bool password)
        {
            if (!string.IsNullOrEmpty(customPathToSettingFile))
                filePath = customPathToSettingFile;
                
            else
            {
                if (filePath == null)
                    filePath = frameworkWinCE_Extends.GetApplicationPath() + "DATA\\settings.sqlite";
            }

            // Entries are separated by semicolons. The Password entry, when requested, is appended
            // after all of them.
            string string_connection = "Data Source=" + filePath + ";Version=3;" +
                                       "PRAGMA count_changes=OFF;" +
                                       "PRAGMA temp_store=MEMORY;" +
                                       "PRAGMA synchronous = ON;" + 
                                       "PRAGMA journal_mode = MEMORY;" +
                                       "PRAGMA encoding = \"UTF-8\";" +
                                       "PRAGMA locking_mode = EXCLUSIVE;";
            if (password)
                string_connection += "Password=DB_PASSWORD_PLACEHOLDER;";

            return string_connection;
        }

        /// <summary>
        /// Returns true once the connection is open, the schema step has run and the buffer is
        /// loaded. Any exception is passed to Logger.WriteError and yields false. The results of
        /// CreateStructure and UpdateIfNeed are not checked, so their failures do not change the
        /// return value.
        /// </summary>
        internal bool Open()
        {
            try
            {
                bool nowyPlik = false;

                // The connection object is built before the file checks because building its
                // string is what resolves filePath, which those checks read.
                connection = new SQLiteConnection(BuildConnectionString(false));

                // The existence check must run before connection.Open, because opening a missing
                // SQLite file creates an empty one, and this flag decides between creating the
                // schema and migrating.
                if (!System.IO.File.Exists(filePath))
                    nowyPlik = true;

                // The folder is created first so that opening the connection can create the file
                // inside it.
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));

                // The first attempt opens without a password. If it fails, the file is reopened
                // with the password and ChangePassword with an empty string removes the
                // encryption, so later opens succeed without one.
                try
                {
                    connection.Open();
                }
                catch (Exception)
                {
                    connection = new SQLiteConnection(BuildConnectionString(true));
                    connection.Open();
                    connection.ChangePassword(string.Empty);
                }

                // A new file gets the full schema. An existing file only gets the Dictionary
                // column migration in UpdateIfNeed.
                if (nowyPlik)
                    CreateStructure();
                else
                    UpdateIfNeed();

                // BufforAll must run last because it reads the Settings table, which
                // CreateStructure creates for a new file.
                BufforAll();

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Replaces the buffer with a new dictionary, then reads every Settings row. Column 0 is
        /// the ID, column 1 is SET_Key and column 2 is SET_Value. Errors are logged, the reader and
        /// command are released afterwards, and bufferList is non-null even if the query fails.
        /// </summary>
        private void BufforAll()
        {
            bufferList = new Dictionary<settingKey, object>();

            SQLiteDataReader myReader = null;
            SQLiteCommand sqlite_cmd = null;
            try
            {
                sqlite_cmd = new SQLiteCommand();
                sqlite_cmd.Connection = connection;

                sqlite_cmd.CommandText = "SELECT * FROM `" + tableSettings + "`;";

                myReader = sqlite_cmd.ExecuteReader();
                while (myReader.Read())
                {
                    try
                    {
                        // Keys that are not member names, such as the FileVersion and
                        // ApplicationVersion rows from CreateStructure, make Enum.Parse throw. A
                        // null key or a repeated key throws as well. The empty catch skips that
                        // row and reading carries on.
                        bufferList.Add((settingKey)Enum.Parse(typeof(settingKey), myReader.GetString(1), false), myReader[2]);
                    }
                    catch (Exception)
                    { }
                }
                // Seeds the sound setting with "True" when it is absent, so it is present in the
                // buffer and written by the next SaveBuffer.
                if (!bufferList.ContainsKey(settingKey.main_SoundMessage)) bufferList.Add(settingKey.main_SoundMessage, bool.TrueString);

                // The cached fields are filled after the rows are read, through the bool Get
                // overload with true as the default for missing keys.
                keyboardScreenOn = Get(settingKey.main_KeyboardOn, true);
                soundMessage = Get(settingKey.main_SoundMessage, true);
                suspendMode = Get(settingKey.main_SuspendMode, true);
                autoIncrementON = Get(settingKey.main_AutoincrementationON, true);
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.Bufffer:" + ex.Message);
            }

            // Cleanup sits after the try/catch, so it runs on both success and failure.
            if (myReader != null) { myReader.Close(); myReader.Dispose(); myReader = null; }
            if (sqlite_cmd != null) { sqlite_cmd.Dispose(); sqlite_cmd = null; }
        }

        /// <summary>
        /// For each buffered entry, deletes the row with that key and inserts the current text, all
        /// in one transaction. The first failure rolls back the whole save without logging. Rows
        /// whose keys are not in the buffer, such as FileVersion, are never touched. If Open never
        /// reached BufforAll, the method does nothing.
        /// </summary>
        public void SaveBuffer()
        {
            if (bufferList == null) return;

            BeginTransaction();

            try
            {
                SQLiteCommand cmd;

                foreach (KeyValuePair<settingKey, object> item in bufferList)
                {
                    // Each entry gets its own command. The @SET_Key parameter added for the DELETE
                    // stays on the command and is reused by the INSERT, so only @SET_Value has to
                    // be added.
                    cmd = new SQLiteCommand();
                    cmd.Connection = connection;
                    cmd.CommandText = "DELETE FROM `" + tableSettings + "` WHERE `SET_Key`=@SET_Key";
                    cmd.Parameters.Add("@SET_Key", DbType.String).Value = item.Key.ToString();
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO `" + tableSettings + "` (`SET_Key`,`SET_Value`) VALUES (@SET_Key,@SET_Value)";

                    cmd.Parameters.Add("@SET_Value", DbType.String);
                    // Every value is stored through ToString, so a value read back from the file
                    // returns as the same text.
                    cmd.Parameters["@SET_Value"].Value = item.Value.ToString();

                    cmd.ExecuteNonQuery();

                    cmd.Dispose();
                    cmd = null;
                }
            }
            catch
            {
                RollBackTransaction();
                return;
            }

            // The commit is reached only if the loop finished. If a transaction was already open,
            // this commit ends that outer transaction as well.
            CommitTransaction();
        }

        /// <summary>
        /// Called only when the file did not exist. It creates the three tables and seeds the
        /// Settings version rows. SET_Key is UNIQUE, so running the seed inserts a second time
        /// would fail. The Dictionary table already has DIC_Rate here, so UpdateIfNeed has nothing
        /// to do on files made by this method. Any error is logged and gives false.
        /// </summary>
        private bool CreateStructure()
        {
            try
            {
                string commandText = "CREATE TABLE IF NOT EXISTS `" + tableSettings + "` (SETk_1_ID INTEGER PRIMARY KEY,SET_Key TEXT Unique,SET_Value TEXT);";
                SQLiteCommand sqlite_cmd = new SQLiteCommand(connection);
                sqlite_cmd.CommandText = commandText;
                sqlite_cmd.ExecuteNonQuery();

                // FileVersion and ApplicationVersion are stored as ordinary key rows. Their values
                // are joined into the SQL text, and the assembly version string comes from
                // Assembly.GetName().Version.
                sqlite_cmd.CommandText = "INSERT INTO `" + tableSettings + "` (`SET_Key`,`SET_Value`) VALUES ('FileVersion','" + thisFileVersion + "')";
                sqlite_cmd.ExecuteNonQuery();

                sqlite_cmd.CommandText = "INSERT INTO `" + tableSettings + "` (`SET_Key`,`SET_Value`) VALUES ('ApplicationVersion','" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "')";
                sqlite_cmd.ExecuteNonQuery();

                // DTYk_1_ID is the integer primary key that DeviceTyps_Update and
                // DeviceTyps_Delete use. DTY_Key is UNIQUE, so DeviceTyps_Add fails on a repeated
                // key.
                commandText = "CREATE TABLE IF NOT EXISTS `" + tableDeviceTyps + "` (DTYk_1_ID INTEGER PRIMARY KEY,DTY_Key TEXT Unique,DTY_Group TEXT,DTY_Name TEXT);";
                sqlite_cmd = new SQLiteCommand(connection);
                sqlite_cmd.CommandText = commandText;
                sqlite_cmd.ExecuteNonQuery();

                commandText = "CREATE TABLE IF NOT EXISTS `" + tableDictionary + "` (DICk_1_ID INTEGER PRIMARY KEY,DIC_Name TEXT,DIC_Rate INTEGER,DIC_Value TEXT);";
                sqlite_cmd = new SQLiteCommand(connection);
                sqlite_cmd.CommandText = commandText;
                sqlite_cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.CreateStructure:" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Aktualizuje strukurÄ bazy danych, jeĹli wymagana jest aktualizacja
        /// </summary>
        /// <returns></returns>
        private bool UpdateIfNeed()
        {
            // The only migration adds the DIC_Rate column and an index on it to a Dictionary table
            // that lacks them, inside a transaction, then commits and vacuums. Existing rows get a
            // NULL rate. A failure is logged, rolled back and gives false. A table that already
            // has the column gives true without changes.
            if (!columnExists(tableDictionary, "DIC_Rate"))
            {
                BeginTransaction();
                try
                {
                    SQLiteCommand sqlite_cmd = new SQLiteCommand();
                    sqlite_cmd.Connection = connection;

                    sqlite_cmd.CommandText = "ALTER TABLE `" + tableDictionary + "` ADD COLUMN `DIC_Rate` INTEGER;";
                    sqlite_cmd.ExecuteNonQuery();
                    sqlite_cmd.CommandText = "CREATE INDEX index_rate ON " + tableDictionary + " (DIC_Rate);";
                    sqlite_cmd.ExecuteNonQuery();

                    CommitTransaction();
                    Defragmentacja();

                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WriteError("bazaDanychClass.UpdateIfNeed:" + ex.Message);
                }
                RollBackTransaction();

                return false;
            }
            return true;
        }
        /// <summary>
        /// Sprawdza czy w tabeli dane kolumna istnieje
        /// </summary>
        /// <param name="table"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public bool columnExists(string table, string column)
        {
            // Reads the CREATE TABLE text from sqlite_master and tests whether the column name
            // occurs in it as a substring. Any match in that text counts: asking for "DIC_Rat"
            // returns true once DIC_Rate exists. A missing table returns false, and a null
            // connection throws at the lock.
            lock (connection)
            {
                SQLiteCommand cmd = new SQLiteCommand("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @Table");
                cmd.Parameters.Add("@Table", DbType.String, table.Length).Value = table;
                cmd.Connection = connection;
                SQLiteDataReader rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    bool Exists = rdr.GetString(0).IndexOf(column) > -1;
                    rdr.Close();
                    return Exists;
                }
                else
                {
                    rdr.Close();
                    return false;
                }
            }
        }

        #region ZwolnieniowĂłr zasobu przez SQLite

        /// <summary>
        /// The flag pairs the three helpers below. Begin does nothing while a transaction is
        /// already open, so nested callers share one outer transaction. Commit and rollback do
        /// nothing when none is open.
        /// </summary>
        private bool transactionIsOn;

        private void BeginTransaction()
        {
            if (!transactionIsOn)
            {
                SQLiteCommand bt = new SQLiteCommand("BEGIN TRANSACTION", connection);
                bt.ExecuteNonQuery();
                bt.Dispose();
                transactionIsOn = true;
            }
        }
        private void CommitTransaction()
        {
            if (transactionIsOn)
            {
                SQLiteCommand bt = new SQLiteCommand("COMMIT TRANSACTION", connection);
                bt.ExecuteNonQuery();
                bt.Dispose();
                transactionIsOn = false;
            }
        }
        private void RollBackTransaction()
        {
            if (transactionIsOn)
            {
                SQLiteCommand bt = new SQLiteCommand("ROLLBACK TRANSACTION", connection);
                bt.ExecuteNonQuery();
                bt.Dispose();
                transactionIsOn = false;
            }
        }

        /// <summary>
        /// Any open transaction is committed first, because SQLite cannot run VACUUM inside a
        /// transaction. Errors are logged, not thrown, and a null connection skips the whole step.
        /// </summary>
        public void Defragmentacja()
        {
            try
            {
                if (connection != null)
                {
                    CommitTransaction();

                    SQLiteCommand sqlite_cmd = new SQLiteCommand();
                    sqlite_cmd.CommandText = "VACUUM;";
                    sqlite_cmd.Connection = connection;
                    sqlite_cmd.ExecuteNonQuery();

                    sqlite_cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("bazaDanychClass.Defragmentacja:" + ex.Message);
            }
        }
        #endregion

        #endregion

        #region Pobieranie i ustawianie parametrĂłw

        /// <summary>
        /// Zwraca ciÄg znakĂłw z parametru. Wskazywane jest wartoĹÄ domyĹlna wraz z jego zwrĂłceniem
        /// </summary>
        /// <param name="key">Ĺcieşka do parameteru</param>
        /// <returns></returns>
        internal string Get(settingKey key)
        {
            // Passing null selects the string overload, since the other defaults are value types.
            // A missing key therefore yields null, which the typed overloads use to detect
            // absence.
            return Get(key, null);
        }

        /// <summary>
        /// Zwraca ciÄg znakĂłw z parametru
        /// </summary>
        /// <param name="key">Ĺcieşka do parameteru</param>
        /// <returns></returns>
        internal string Get(settingKey key, string defaultValue)
        {
            // Reads only the in-memory buffer, never the file. Calling this before Open has run
            // BufforAll throws, because bufferList is still null.
            if (bufferList.ContainsKey(key))
                return bufferList[key].ToString();

            return defaultValue;
        }

        /// <summary>
        /// Zwraca liczbÄ zmiennoprzecinkowĂŚ z parametru
        /// </summary>
        /// <param name="key">Ĺcieşka do parameteru</param>
        /// <param name="defaultValue">WartoĹÄ domyĹlna</param>
        /// <returns></returns>
        internal float Get(settingKey key, float defaultValue)
        {
            // Parses with the invariant culture, so "0.5" works on any device locale and matches
            // what Set(float) writes. Null or unparsable text throws inside the try and returns
            // the default.
            string val = Get(key);
            try
            {
                return float.Parse(val, CultureInfo.InvariantCulture);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Zwraca liczbÄ caĹkowitÄ z parametru
        /// </summary>
        /// <param name="key">Ĺcieşka do parameteru</param>
        /// <param name="defaultValue">WartoĹÄ domyĹlna</param>
        /// <returns></returns>
        internal int Get(settingKey key, int defaultValue)
        {
            // int.Parse uses the current culture. Text such as "3.5" does not parse, so the
            // default is returned.
            string val = Get(key);
            try
            {
                if (val == null) return defaultValue;
                return int.Parse(val);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Zwraca wartoĹÄ logicznÄ z parametru
        /// </summary>
        /// <param name="key">Ĺcieşka do parameteru</param>
        /// <param name="defaultValue">WartoĹÄ domyĹlna</param>
        /// <returns></returns>
        internal bool Get(settingKey key, bool defaultValue)
        {
            // Only the exact text "True" (bool.TrueString) gives true. Any other non-null text,
            // including lowercase "true", gives false rather than the default. The default is used
            // only for a missing key.
            string val = Get(key);
            try
            {
                if (val == null) return defaultValue;
                return val == bool.TrueString;
            }
            catch { }
            return defaultValue;
        }

        internal DateTime Get(settingKey key, DateTime defaultValue)
        {
            string val = Get(key);
            try
            {
                if (val == null) return defaultValue;
                // Reads with the invariant culture to match Set(DateTime). The dataTimeFormat
                // property is not used here.
                return Convert.ToDateTime(val, CultureInfo.InvariantCulture);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Ustawia parametr
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        internal void Set(settingKey key, string value)
        {
            // Adds the key or overwrites it, in memory only. A null value throws at ToString, so
            // callers must pass text.
            if (bufferList.ContainsKey(key))
                bufferList[key] = value.ToString();
            else
                bufferList.Add(key, value.ToString());
        }


        /// <summary>
        /// Ustawia parametr
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        internal void Set(settingKey key, float value)
        {
            // Writes with the invariant culture so Get(float) reads it back on any locale. For
            // example, 0.5f is stored as "0.5".
            if (bufferList.ContainsKey(key))
                bufferList[key] = value.ToString(CultureInfo.InvariantCulture);
            else
                bufferList.Add(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Ustawia parametr
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        internal void Set(settingKey key, int value)
        {
            // Written and later read with the current culture on both sides.
            if (bufferList.ContainsKey(key))
                bufferList[key] = value.ToString();
            else
                bufferList.Add(key, value.ToString());
        }

        /// <summary>
        /// Ustawia parametr
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        internal void Set(settingKey key, bool value)
        {
            // bool.ToString gives "True" or "False", which is exactly the text that Get(bool)
            // compares against.
            if (bufferList.ContainsKey(key))
                bufferList[key] = value.ToString();
            else
                bufferList.Add(key, value.ToString());
        }

        internal void Set(settingKey key, DateTime value)
        {
            if (bufferList.ContainsKey(key))
                bufferList[key] = value.ToString(CultureInfo.InvariantCulture);
            else
                bufferList.Add(key, value.ToString(CultureInfo.InvariantCulture));
        }

        #endregion parametry

        #region  SpecyficSettings

        /// <summary>
        /// Returns a new instance holding the field defaults for the matching measurement type. Any
        /// type not listed in the switch returns null, so callers must check the result. No case
        /// creates defaultSettinTestParameterIEC_Complete.
        /// </summary>
        public static defaultSettinTestParameter CreateSpecyficSetting(PATDataLink.CommunicationHandlers.CommunicationHandler.MeasurementType typ)
        {
            ApplicationSettingClass.defaultSettinTestParameter result = null;

            switch (typ)
            {
                case CommunicationHandler.MeasurementType.IclampAutoZero:
                    result = new defaultSettinTestParameterIClamp();
                    break;
                case CommunicationHandler.MeasurementType.visualInspection:
                    result = new defaultSettinTestParameterVisualityTest();
                    break;
                case CommunicationHandler.MeasurementType.Idelta:
                    result = new defaultSettinTestParameterIdelta();
                    break;
                case CommunicationHandler.MeasurementType.IEC:
                    result = new defaultSettinTestParameterIEC();
                    break;
                case CommunicationHandler.MeasurementType.IPE:
                    result = new defaultSettinTestParameterIPE();
                    break;
                case CommunicationHandler.MeasurementType.Isub:
                    result = new defaultSettinTestParameterIsub();
                    break;
                case CommunicationHandler.MeasurementType.It:
                    result = new defaultSettinTestParameterIt();
                    break;
                case CommunicationHandler.MeasurementType.RCD:
                    result = new defaultSettinTestParameterRCD();
                    break;
                case CommunicationHandler.MeasurementType.RISO:
                    result = new defaultSettinTestParameterRISO();
                    break;
                case CommunicationHandler.MeasurementType.RPE:
                    result = new defaultSettinTestParameterRPE();
                    break;
                case CommunicationHandler.MeasurementType.Power:
                    result = new defaultSettinTestParameterPower();
                    break;
                case CommunicationHandler.MeasurementType.HighVoltage:
                    result = new defaultSettinTestParameterHV();
                    break;
            }

            return result;
        }

        /// <summary>
        /// Calls the internal ToString declared on defaultSettinTestParameter, which hides
        /// object.ToString inside this assembly. A null setting throws inside the try and yields
        /// null.
        /// </summary>
        public static string SerializeDefaulSettng(defaultSettinTestParameter setting)
        {
            try
            {
                return setting.ToString();
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Parses into the given instance and returns that same instance. Fields whose keys are
        /// missing from the text keep their current values. An exception part-way through is
        /// swallowed, leaving the fields parsed up to that point updated.
        /// </summary>
        public static defaultSettinTestParameter DeserializeDefaultSetting(string settingInXML, defaultSettinTestParameter defaultSetting)
        {
            try
            {
                defaultSetting.Parse(settingInXML);
            }
            catch
            { }
            return defaultSetting;
        }

        #region class defaultSettinTestParameter

        /// <summary>
        /// The text form is each field's key, separatorKey, its value and separatorSekcji, in that
        /// order. For example, RPE defaults give
        /// I\x021\x01limitR\x021\x01time\x025\x01metodTest\x021\x01. The base class writes an empty
        /// string and its Parse ignores the text.
        /// </summary>
        public class defaultSettinTestParameter
        {
            /// <summary>
            /// Parse splits on these two characters, so keys and values must never contain them.
            /// </summary>
            protected char separatorSekcji = '\x01';
            protected char separatorKey = '\x02';

            internal virtual string ToString() { return ""; }

            internal virtual void Parse(string text) { }
        }

        public class defaultSettinTestParameterRPE : defaultSettinTestParameter
        {
            public int I = 1;
            public float limitR = 1;
            public float time = 5;
            public int metodTest = 1;

            /// <summary>
            /// time is written with the "0" format, which rounds to a whole number, so 2.6 is
            /// stored as "3". limitR keeps its full invariant text.
            /// </summary>
            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("I" + separatorKey + I.ToString() + separatorSekcji);
                sb.Append("limitR" + separatorKey + limitR.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("metodTest" + separatorKey + metodTest.ToString() + separatorSekcji);
                return sb.ToString();
            }
            /// <summary>
            /// Splits into sections, then each section into a key and a value, comparing keys
            /// exactly and ignoring unknown ones. The trailing separator leaves a last empty
            /// section whose single element matches no key, so [1] is never read for it. A known
            /// key without a value separator would index out of range and throw.
            /// </summary>
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "I")
                        I = tryParse.toInt(itemItm[1], 1);
                    if (itemItm[0] == "limitR")
                        limitR = tryParse.toFloat(itemItm[1], 1);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "metodTest")
                        metodTest = tryParse.toInt(itemItm[1], 1);
                }
            }
        }
        /// <summary>
        /// new decimal(float) keeps at most seven significant digits, so the 0.001f initializer
        /// becomes exactly 0.001m. The value is written with the invariant culture.
        /// </summary>
        public class defaultSettinTestParameterIdelta : defaultSettinTestParameter
        {
            public decimal limitI = new decimal(0.001f);
            public float time = 5;
            public bool clamp = false;
            public bool changePolarity = true;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("limitI" + separatorKey + limitI.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("clamp" + separatorKey + clamp.ToString() + separatorSekcji);
                // The text key is "ChangePolarity" with a capital C while the field name starts in
                // lowercase. Parse matches the text key, so the two spellings must stay as they
                // are.
                sb.Append("ChangePolarity" + separatorKey + changePolarity.ToString() + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);
                    if (itemItm[0] == "limitI")
                        limitI = tryParse.toDecimal(itemItm[1], 0.001m);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "clamp")
                        clamp = tryParse.toBool(itemItm[1], false);
                    if (itemItm[0] == "ChangePolarity")
                        changePolarity = tryParse.toBool(itemItm[1], true);
                }
            }
        }
        /// <summary>
        /// This class has no fields, so it serializes to an empty string and Parse leaves it
        /// unchanged.
        /// </summary>
        public class defaultSettinTestParameterIEC : defaultSettinTestParameter
        {

        }
        /// <summary>
        /// Uiso and mode are constants, so they are neither written nor read. Only the five RPE and
        /// RISO fields below travel in the text.
        /// </summary>
        public class defaultSettinTestParameterIEC_Complete : defaultSettinTestParameter
        {
            #region fixed szczegĂłĹy w defoltowym testcie agregowany
            public const int Uiso = 3;
            public const int mode = 1;
            #endregion

            #region defoltowe ustwienia  w testcie agregowanym
            public int RPE_In = 1;
            public float RPE_time = 5;
            public float RPE_Limit = 1;
            public float RISO_time = 5;
            public float RISO_Limit = 1000000;
            #endregion
            
            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("RPE_In" + separatorKey + RPE_In.ToString() + separatorSekcji);
                sb.Append("RPE_time" + separatorKey + RPE_time.ToString("0") + separatorSekcji);
                sb.Append("RPE_Limit" + separatorKey + RPE_Limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("RISO_time" + separatorKey + RISO_time.ToString("0") + separatorSekcji);
                sb.Append("RISO_Limit" + separatorKey + RISO_Limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "RPE_In")
                        RPE_In = tryParse.toInt(itemItm[1], 1);
                    if (itemItm[0] == "RPE_time")
                        RPE_time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "RPE_Limit")
                        RPE_Limit = tryParse.toFloat(itemItm[1], 1);
                    if (itemItm[0] == "RISO_time")
                        RISO_time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "RISO_Limit")
                        RISO_Limit = tryParse.toFloat(itemItm[1], 1000000);
                }
            }
        }
        /// <summary>
        /// time is an int here, unlike the float time in the sibling classes, and Parse reads it
        /// back with toInt.
        /// </summary>
        public class defaultSettinTestParameterIPE : defaultSettinTestParameter
        {
            public int time = 5;
            public decimal Limit = new decimal(0.001f);
            public bool clamp = false;
            public bool changePolarity = true;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Limit" + separatorKey + Limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("clamp" + separatorKey + clamp.ToString() + separatorSekcji);
                sb.Append("ChangePolarity" + separatorKey + changePolarity.ToString() + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "Limit")
                        Limit = tryParse.toDecimal(itemItm[1], 0.001m);
                    if (itemItm[0] == "time")
                        time = tryParse.toInt(itemItm[1], 5);
                    if (itemItm[0] == "clamp")
                        clamp = tryParse.toBool(itemItm[1], false);
                    if (itemItm[0] == "ChangePolarity")
                        changePolarity = tryParse.toBool(itemItm[1], true);
                }
            }
        }
        /// <summary>
        /// The fields are written in the order time then Limit. Parse matches by key, so the order
        /// in the text does not matter.
        /// </summary>
        public class defaultSettinTestParameterIsub : defaultSettinTestParameter
        {
            public float time = 5;
            public float Limit = 0.001f;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("Limit" + separatorKey + Limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "Limit")
                        Limit = tryParse.toFloat(itemItm[1], 0.001f);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                }
            }
        }
        /// <summary>
        /// Uses the same layout as Isub, plus the polarity flag under the "ChangePolarity" key.
        /// </summary>
        public class defaultSettinTestParameterIt : defaultSettinTestParameter
        {
            public float time = 5;
            public float Limit = 0.001f;
            public bool changePolarity = true;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("Limit" + separatorKey + Limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("ChangePolarity" + separatorKey + changePolarity.ToString() + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "Limit")
                        Limit = tryParse.toFloat(itemItm[1], 0.001f);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "ChangePolarity")
                        changePolarity = tryParse.toBool(itemItm[1], true);
                }
            }
        }
        /// <summary>
        /// Stores only time and the clamp flag. Parse matches these two keys and ignores the rest.
        /// </summary>
        public class defaultSettinTestParameterPower : defaultSettinTestParameter
        {
            public float time = 5;
            public bool clamp = false;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("clamp" + separatorKey + clamp.ToString() + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "clamp")
                        clamp = tryParse.toBool(itemItm[1], false);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                }
            }
        }
        /// <summary>
        /// All eight fields are written under their own names, and Parse falls back to the same
        /// literals as the field initializers.
        /// </summary>
        public class defaultSettinTestParameterRCD : defaultSettinTestParameter
        {
            public int Idn = 0;
            public int phase = 0;
            //Bezp cz.
            public int fuseTyp = 0;
            //Ia
            public bool Ia = true;
            //tax0,5
            public bool tax05 = true;
            //tax1
            public bool tax1 = true;
            //tax2
            public bool tax2 = true;
            //tax5xzw
            public bool tax5 = true;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Idn" + separatorKey + Idn.ToString() + separatorSekcji);
                sb.Append("phase" + separatorKey + phase.ToString() + separatorSekcji);
                sb.Append("fuseTyp" + separatorKey + fuseTyp.ToString() + separatorSekcji);
                sb.Append("Ia" + separatorKey + Ia.ToString() + separatorSekcji);
                sb.Append("tax05" + separatorKey + tax05.ToString() + separatorSekcji);
                sb.Append("tax1" + separatorKey + tax1.ToString() + separatorSekcji);
                sb.Append("tax2" + separatorKey + tax2.ToString() + separatorSekcji);
                sb.Append("tax5" + separatorKey + tax5.ToString() + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "Idn")
                        Idn = tryParse.toInt(itemItm[1], 0);
                    if (itemItm[0] == "phase")
                        phase = tryParse.toInt(itemItm[1], 0);
                    if (itemItm[0] == "fuseTyp")
                        fuseTyp = tryParse.toInt(itemItm[1], 0);
                    if (itemItm[0] == "Ia")
                        Ia = tryParse.toBool(itemItm[1], true);
                    if (itemItm[0] == "tax05")
                        tax05 = tryParse.toBool(itemItm[1], true);
                    if (itemItm[0] == "tax1")
                        tax1 = tryParse.toBool(itemItm[1], true);
                    if (itemItm[0] == "tax2")
                        tax2 = tryParse.toBool(itemItm[1], true);
                    if (itemItm[0] == "tax5")
                        tax5 = tryParse.toBool(itemItm[1], true);
                }
            }
        }
        /// <summary>
        /// The four fields round-trip under lowercase keys. limit is written with the invariant
        /// culture.
        /// </summary>
        public class defaultSettinTestParameterRISO : defaultSettinTestParameter
        {
            public int Uiso = 1;
            public int mode = 4;
            public float time = 5;
            public float limit = 1000000;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Uiso" + separatorKey + Uiso.ToString() + separatorSekcji);
                sb.Append("mode" + separatorKey + mode.ToString() + separatorSekcji);
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("limit" + separatorKey + limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "Uiso")
                        Uiso = tryParse.toInt(itemItm[1], 1);
                    if (itemItm[0] == "mode")
                        mode = tryParse.toInt(itemItm[1], 4);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "limit")
                        limit = tryParse.toFloat(itemItm[1], 1000000);
                }
            }
        }
        /// <summary>
        /// Uses a different layout from the other classes: items are joined with separatorKey only,
        /// each followed by one, and null or empty items are skipped. For example, {"a","","b"}
        /// becomes "a\x02b\x02", which Parse reads back as {"a","b",""}.
        /// </summary>
        public class defaultSettinTestParameterVisualityTest : defaultSettinTestParameter
        {
            public string[] items;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                if (items != null)
                {
                    for (int i = 0; i < items.Length; i ++ )
                    {
                        if (!string.IsNullOrEmpty(items[i]))
                            sb.Append(items[i] + this.separatorKey);
                    }
                }

                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;

                // Clears the old array in place before replacing it. Any other holder of that same
                // array sees empty entries. Empty input returns earlier and leaves items as they
                // are.
                if (items != null)
                    Array.Clear(items, 0, items.Length);

                items = text.Split(this.separatorKey);
            }
        }

        /// <summary>
        /// U is an int, limitI a decimal and time a float. Each is matched by key in Parse.
        /// </summary>
        public class defaultSettinTestParameterHV : defaultSettinTestParameter
        {
            public int U = 1;
            public decimal limitI = new decimal(0.001f);
            public float time = 5;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("U" + separatorKey + U.ToString() + separatorSekcji);
                sb.Append("limitI" + separatorKey + limitI.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);

                    if (itemItm[0] == "U")
                        U = tryParse.toInt(itemItm[1], 1);
                    if (itemItm[0] == "limitI")
                        limitI = tryParse.toDecimal(itemItm[1], 0.1m);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                }
            }
        }

        /// <summary>
        /// range is stored as its integer value, and Parse casts that integer straight back without
        /// a range check, so any stored number becomes an IClampRange value.
        /// </summary>
        public class defaultSettinTestParameterIClamp : defaultSettinTestParameter
        {
            public IClampRange range;
            public float time = 5;
            public float limit = 0.001f;

            internal override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("time" + separatorKey + time.ToString("0") + separatorSekcji);
                sb.Append("limit" + separatorKey + limit.ToString(CultureInfo.InvariantCulture) + separatorSekcji);
                sb.Append("range" + this.separatorKey + ((int)range).ToString(CultureInfo.InvariantCulture) + this.separatorSekcji);

                return sb.ToString();
            }
            internal override void Parse(string text)
            {
                if (string.IsNullOrEmpty(text)) return;
                foreach (string itm in text.Split(separatorSekcji))
                {
                    string[] itemItm = itm.Split(separatorKey);
                    if (itemItm[0] == "time")
                        time = tryParse.toFloat(itemItm[1], 5);
                    if (itemItm[0] == "range")
                        range = (IClampRange)tryParse.toInt(itemItm[1], 0);
                    if (itemItm[0] == "limit")
                        limit = tryParse.toFloat(itemItm[1], 0.1f);
                }
            }
        }

        /// <summary>
        /// Member order sets the stored integers: Low is 0 and High is 1. Reordering the members
        /// would change what existing stored text means.
        /// </summary>
        public enum IClampRange
        { Low, High }
        #endregion

        /// <summary>
        /// Returns display text for the two defined ranges. Any other value returns an empty
        /// string.
        /// </summary>
        public static string ConvertFromIClampRangeToString(ApplicationSettingClass.IClampRange range)
        {
	        switch (range)
	        {
		        case ApplicationSettingClass.IClampRange.Low:
			        return "0mA ÷ 100mA";

		        case ApplicationSettingClass.IClampRange.High:
			        return "0.1A ÷ 24.9A";
	        }
	        return "";
        }

        /// <summary>
        /// Uses exact float equality, so only 0.2, 10 and 25 map to a current. A value produced by
        /// arithmetic can miss by a rounding step and fall through to None.
        /// </summary>
        public static PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent ConvertToRPECurrent(float RPEIn)
        {
            if (RPEIn == 0.2f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent._0_2A;
            else if (RPEIn == 10f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent._10mA;
            else if (RPEIn == 25f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent._25mA;

            return PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent.None;
        }

        /// <summary>
        /// Maps 100, 250 and 500 exactly. Every other value, including NaN, returns None.
        /// </summary>
        public static PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage ConvertToRISOVoltage(float Uiso)
        {
            if (Uiso == 100f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage._100V;
            else if (Uiso == 250f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage._250V;
            else if (Uiso == 500f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage._500V;

            return PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage.None;
        }

        /// <summary>
        /// This is the inverse of ConvertToRPECurrent, returning NaN for any other value. NaN never
        /// equals anything, so passing it back through ConvertToRPECurrent gives None.
        /// </summary>
        public static float ConvertFromRPECurrent(PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent RPEIn)
        {
            if (RPEIn == PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent._0_2A)
                return 0.2f;
            if (RPEIn == PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent._10mA)
                return 10f;
            if (RPEIn == PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings.RPECurrent._25mA)
                return 25f;

            return float.NaN;
        }

        /// <summary>
        /// This is the inverse of ConvertToRISOVoltage. An unmapped voltage returns NaN, which
        /// ConvertToRISOVoltage turns back into None.
        /// </summary>
        public static float ConvertFromRISOMode(PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage Uiso)
        {
            if (Uiso == PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage._100V)
                return 100f;
            if (Uiso == PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage._250V)
                return 250f;
            if (Uiso == PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings.RISOVoltage._500V)
                return 500f;

            return float.NaN;
        }

        /// <summary>
        /// Only the two AC modes have a voltage. Any other mode returns NaN.
        /// </summary>
        public static float ConvertFromHVMode(PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode HVUn)
        {
            if (HVUn == PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode.AC1500V)
                return 1500f;
            if (HVUn == PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode.AC3000V)
                return 3000f;

            return float.NaN;
        }

        /// <summary>
        /// Maps 1500 and 3000 by exact comparison. Anything else, NaN included, returns None.
        /// </summary>
        public static PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode ConvertToHVMode(float HVUn)
        {
            if (HVUn == 1500f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode.AC1500V;

            if (HVUn == 3000f)
                return PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode.AC3000V;

            return PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings.HVMode.None;
        }
        #endregion SpecyficSettings

        #region sÄownik

        /// <summary>
        /// DictionaryLoad and the delete in DictionarySaveAll identify a dictionary by
        /// member.ToString(), so renaming a member leaves its stored rows unread.
        /// </summary>
        internal enum DictionaryName
        {
            DeviceDescritpion = 0,
            DeciveProducer = 1,
            ObiectName = 2,
            ClientName = 3
        }

        /// <summary>
        /// Sort orders items by rate, highest first. For example, rates 5, 2 and 9 sort to 9, 5, 2.
        /// Equal rates and any non-item object compare as 0. Null compares lower, so a null entry
        /// would sort first.
        /// </summary>
        public class dictionaryItem : IComparable
        {
            public long rate;
            public string value;

            public dictionaryItem(long _rate, string _value)
            {
                rate = _rate;
                value = _value;
            }
            public override string ToString()
            {
                return value;
            }

            public int CompareTo(object obj)
            {
                if (obj == null) return 1;
                if (obj is dictionaryItem)
                {
                    if (this.rate > ((dictionaryItem)obj).rate)
                        return -1;
                    else if (this.rate == ((dictionaryItem)obj).rate)
                        return 0;
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// The cache holds one list per DictionaryName, added the first time DictionaryGet loads
        /// that name. DictionaryDispose sets it to null, after which every dictionary method
        /// throws.
        /// </summary>
        private Dictionary<DictionaryName, List<dictionaryItem>> _dictionary = new Dictionary<DictionaryName, List<dictionaryItem>>();

        #region Device TĂłw

        /// <summary>
        /// Returns all columns. With search text, it matches rows whose key or name contains that
        /// text, using LIKE with % on both sides, so % or _ typed by the user act as wildcards. No
        /// space is needed before WHERE because the closing backtick ends the table name. On error
        /// it logs and returns the table as far as it was filled.
        /// </summary>
        internal DataTable DeviceTyps_Get(string findText)
        {
            DataTable result = new DataTable();
            SQLiteDataAdapter Adapter = null;
            SQLiteCommand cmd = null;
            try
            {
                cmd = new SQLiteCommand();
                cmd.Connection = connection;

                cmd.CommandText = "SELECT * FROM `" + tableDeviceTyps + "`";

                if (!string.IsNullOrEmpty(findText))
                {
                    cmd.CommandText += "WHERE ((`DTY_Key` LIKE  @DTY_Key) OR (`DTY_Name` LIKE @DTY_Name))";
                    cmd.Parameters.Add("@DTY_Key", System.Data.DbType.String).Value = "%" + findText + "%";
                    cmd.Parameters.Add("@DTY_Name", System.Data.DbType.String).Value = "%" + findText + "%";
                }

                Adapter = new SQLiteDataAdapter(cmd);
                Adapter.Fill(result);
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.DeviceTyps_Get:" + ex.Message);
            }
            finally
            {
                if (Adapter != null) { Adapter.Dispose(); Adapter = null; }
                if (cmd != null) { cmd.Dispose(); cmd = null; }
            }


            return result;
        }

        /// <summary>
        /// The key column is UNIQUE, so adding an existing key fails, is logged and returns false.
        /// </summary>
        internal bool DeviceTyps_Add(string key, string group, string name)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = connection;

                cmd.CommandText = "INSERT INTO `" + tableDeviceTyps + "` (`DTY_Key`,`DTY_Group`,`DTY_Name`) VALUES (@DTY_Key, @DTY_Group, @DTY_Name);";
                cmd.Parameters.Add("@DTY_Key", System.Data.DbType.String).Value = key;
                cmd.Parameters.Add("@DTY_Group", System.Data.DbType.String).Value = group;
                cmd.Parameters.Add("@DTY_Name", System.Data.DbType.String).Value = name;

                cmd.ExecuteNonQuery();

                cmd.Dispose();
                cmd = null;

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.DeviceTyps_Add:" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever the statement runs, even if no row has that ID, because the
        /// affected-row count is not checked. Changing a key to one already used fails on the
        /// unique constraint.
        /// </summary>
        internal bool DeviceTyps_Update(long ID, string key, string group, string name)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = connection;

                cmd.CommandText = "UPDATE `" + tableDeviceTyps + "` SET `DTY_Key`=@DTY_Key,`DTY_Group`=@DTY_Group,`DTY_Name`=@DTY_Name WHERE `DTYk_1_ID`=@DTYk_1_ID";
                cmd.Parameters.Add("@DTY_Key", System.Data.DbType.String).Value = key;
                cmd.Parameters.Add("@DTY_Group", System.Data.DbType.String).Value = group;
                cmd.Parameters.Add("@DTY_Name", System.Data.DbType.String).Value = name;
                cmd.Parameters.Add("@DTYk_1_ID", System.Data.DbType.Int64).Value = ID;

                cmd.ExecuteNonQuery();

                cmd.Dispose();
                cmd = null;

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.DeviceTyps_Update:" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// As with update, a missing ID still returns true.
        /// </summary>
        internal bool DeviceTyps_Delete(long ID)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = connection;
                cmd.CommandText = "DELETE FROM `" + tableDeviceTyps + "` WHERE `DTYk_1_ID`=@DTYk_1_ID";
                cmd.Parameters.Add("@DTYk_1_ID", System.Data.DbType.Int64).Value = ID;
                cmd.ExecuteNonQuery();

                cmd.Dispose();
                cmd = null;
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.DeviceTyps_Delete:" + ex.Message);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Odczytanie sĹownika z bazy danych
        /// </summary>
        /// <param name="dictionary"></param>
        private void DictionaryLoad(DictionaryName dictionary)
        {
            // Reads one dictionary's rates and values and sorts them, highest rate first. The list
            // is cleared or created only after ExecuteReader succeeds. A failed query therefore
            // leaves no cache entry, while a failure during reading leaves a partly filled list.
            // Errors are logged and resources released in finally.
            SQLiteCommand cmd = null;
            SQLiteDataReader rdr = null;
            try
            {
                cmd = new SQLiteCommand();
                cmd.Connection = connection;

                cmd.CommandText = "SELECT `DIC_Rate`,`DIC_Value` FROM `" + tableDictionary + "`";
                // No space is needed before WHERE because the closing backtick ends the table
                // name.
                cmd.CommandText += "WHERE (`DIC_Name` = @DIC_Name )";
                cmd.Parameters.Add("@DIC_Name", System.Data.DbType.String).Value = dictionary.ToString();
                rdr = cmd.ExecuteReader();

                if (_dictionary.ContainsKey(dictionary))
                    _dictionary[dictionary].Clear();
                else
                    _dictionary.Add(dictionary, new List<dictionaryItem>());

                while (rdr.Read())
                {
                    // A NULL DIC_Rate, for example on rows from before the migration, is read as
                    // rate 0.
                    _dictionary[dictionary].Add(new dictionaryItem(rdr.IsDBNull(0) ? 0 : rdr.GetInt64(0), rdr.GetString(1)));
                }
                // Sorting here puts the most used values first for DictionaryGet and for trimming
                // in DictionaryAdd.
                _dictionary[dictionary].Sort();
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.DictionaryLoad:" + ex.Message);
            }
            finally
            {
                if (rdr != null) { rdr.Close(); rdr.Dispose(); rdr = null; }
                if (cmd != null) { cmd.Dispose(); cmd = null; }
            }
        }

        /// <summary>
        /// Loads a dictionary from the file only on the first call. Later calls serve the cache, so
        /// rows written by others since then are not seen. Without a filter, the cached list itself
        /// is returned, and changing it changes the cache. With a filter, a new list holds the
        /// case-insensitive substring matches in sorted order. The result is null only if loading
        /// failed before the entry was created.
        /// </summary>
        internal List<dictionaryItem> DictionaryGet(DictionaryName dictionary, string filtr)
        {
            if (!_dictionary.ContainsKey(dictionary))
                DictionaryLoad(dictionary);

            if (_dictionary.ContainsKey(dictionary))
            {
                if (string.IsNullOrEmpty(filtr)) return _dictionary[dictionary];

                List<dictionaryItem> result = new List<dictionaryItem>();

                List<dictionaryItem> buffor = _dictionary[dictionary];

                for (int i = 0; i < buffor.Count; i++)
                {
                    if (buffor[i].value.IndexOf(filtr, StringComparison.OrdinalIgnoreCase) > -1)
                        result.Add(buffor[i]);
                }

                return result;
            }
            return null;
        }

        /// <summary>
        /// Acts only on a dictionary that DictionaryGet has already loaded. Otherwise the value is
        /// dropped without notice. An exact, case-sensitive match increments that item's rate and
        /// re-sorts. Empty values are ignored.
        /// </summary>
        internal void DictionaryAdd(DictionaryName dictionary, string value)
        {
            if (string.IsNullOrEmpty(value)) return;

            if (_dictionary.ContainsKey(dictionary))
            {
                List<dictionaryItem> _buferDictionary = _dictionary[dictionary];
                bool isInList = false;
                for (int k = 0; k < _buferDictionary.Count; k++)
                    if (_buferDictionary[k].value == value)
                    {
                        _buferDictionary[k].rate++;
                        _buferDictionary.Sort();
                        isInList = true;
                        break;
                    }

                if (!isInList)
                {
                    // Trimming removes from the end before appending. A full list of 1000 drops
                    // its last item and is back at 1000 once the new one is added.
                    while (_buferDictionary.Count + 1 > dictionaryMaxCount)
                        _buferDictionary.RemoveAt(_buferDictionary.Count - 1);

                    // New items start at rate 0 and are appended without sorting. With
                    // non-negative rates, a rate-0 item already belongs at the end of the
                    // descending order.
                    _buferDictionary.Add(new dictionaryItem(0, value));
                }
            }
        }

        /// <summary>
        /// Rewrites every cached dictionary in one transaction by deleting its rows and inserting
        /// the current list. Dictionaries that were never loaded keep their stored rows. Any error
        /// is logged and rolls back the whole save.
        /// </summary>
        private void DictionarySaveAll()
        {
            BeginTransaction();

            SQLiteCommand cmd = null;
            try
            {
                cmd = new SQLiteCommand();
                cmd.Connection = connection;

                foreach (KeyValuePair<DictionaryName, List<dictionaryItem>> item in _dictionary)
                {
                    // The parameters are cleared before each statement because the command is
                    // reused across every dictionary and every row.
                    cmd.Parameters.Clear();
                    cmd.CommandText = "DELETE FROM `" + tableDictionary + "` WHERE `DIC_Name`=@DIC_Name;";
                    cmd.Parameters.Add("@DIC_Name", System.Data.DbType.String).Value = item.Key.ToString();
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO `" + tableDictionary + "` (`DIC_Name`,`DIC_Rate`,`DIC_Value`) VALUES (@DIC_Name, @DIC_Rate, @DIC_Value);";
                    int count = item.Value.Count;
                    for (int k = 0; k < count; k++)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@DIC_Name", System.Data.DbType.String).Value = item.Key;
                        // The rate is bound as a string. Under SQLite type affinity, the INTEGER
                        // column stores numeric text as an integer.
                        cmd.Parameters.Add("@DIC_Rate", System.Data.DbType.String).Value = item.Value[k].rate;
                        cmd.Parameters.Add("@DIC_Value", System.Data.DbType.String).Value = item.Value[k].value;

                        cmd.ExecuteNonQuery();
                    }
                }

                CommitTransaction();
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.DictionarySaveAll:" + ex.Message);
                RollBackTransaction();
            }
            finally
            {
                if (cmd != null) { cmd.Dispose(); cmd = null; }
            }
        }

        /// <summary>
        /// Clearing and then setting the field to null means no cached list survives disposal.
        /// </summary>
        private void DictionaryDispose()
        {
            if (_dictionary != null)
            {
                _dictionary.Clear();
                _dictionary = null;
            }
        }

        #endregion sĹownik

        /// <summary>
        /// The order matters: buffer and dictionaries are saved while the connection is open, then
        /// the file is vacuumed, then the connection is closed and set to null. A second call
        /// reaches SaveBuffer with a null connection, so call this once.
        /// </summary>
        public void Dispose()
        {
            SaveBuffer();
            DictionarySaveAll();
            DictionaryDispose();
            Defragmentacja();

            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }

            // Forces a full garbage collection once the connection has been released.
            GC.Collect();
        }
    }
}
