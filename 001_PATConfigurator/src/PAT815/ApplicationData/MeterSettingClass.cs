/*
 * Keeps meter settings in memory, keyed by the settingKey enum, and stores them as key/value text
 * rows in a single SQLite table. Open reads the whole table into bufferList and then releases the
 * database, so Get and Set work only on the dictionary. Nothing reaches the file until SaveBuffer
 * rewrites the table from the buffer. The typed Set overloads store strings, and the matching Get
 * overloads parse them back, falling back to a caller-supplied default.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using PAT815;


namespace PAT815.ApplicationData
{


    public class MeterSettingClass : IDisposable
    {
        private const string tableSettings = "Settings";

        private SQLiteConnection connection;

        public String FileName
        {
            get
            {
                return filename;
            }
        }


        /// <summary>
        /// The constructor always replaces this initial path with its argument.
        /// </summary>
        private string filename = @"\Storage Card\mainInterface\meterConfiguration.sqlite";

        /// <summary>
        /// Holds every setting between Open and SaveBuffer. The Set overloads store values here as
        /// strings, and Dispose sets the field to null.
        /// </summary>
        private Dictionary<settingKey, Object> bufferList = new Dictionary<settingKey, object>();
        internal MeterSettingClass(string _fileName)
        {
            filename = _fileName;
        }

        private string BuildConnectionString(bool password)
        {
            string connectionString = "Data Source=" + filename + ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=MEMORY;PRAGMA synchronous = ON;PRAGMA journal_mode = MEMORY;Mode = Read Only;PRAGMA encoding = \"UTF-8\";PRAGMA locking_mode = EXCLUSIVE;";
            if (password)
            {
                connectionString += "Password=DATABASE_PASSWORD_PLACEHOLDER;";
            }

            return connectionString;
        }

        internal bool Open()
        {
            try
            {
                connection = new SQLiteConnection(BuildConnectionString(false));
                try
                {
                    // If a plain open throws, the retry opens with the password and then changes
                    // the password to an empty string before reading.
                    connection.Open();
                }
                catch (Exception)
                {
                    connection = new SQLiteConnection(BuildConnectionString(true));
                    connection.Open();
                    connection.ChangePassword(string.Empty);

                }

                // The table is created before reading, so a new database file gives an empty
                // buffer rather than a failed SELECT.
                CreateStructure();
        
                BufforAll();
                // Dispose is the call that releases the file.
                connection.Dispose();
                connection = null;              
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false rather than thrown.
                Logger.WriteError(ex.Message);
            }
            return false;
        }

        private bool CreateStructure()
        {
            try
            {
                // SETk_1_ID as INTEGER PRIMARY KEY aliases the rowid, so inserts that leave it out
                // are numbered automatically. IF NOT EXISTS lets every open and save repeat this
                // call.
                string createTableQuery = "CREATE TABLE IF NOT EXISTS `" + tableSettings + "` (SETk_1_ID INTEGER PRIMARY KEY,SET_Key TEXT,SET_Value TEXT);";

                SQLiteCommand cmd;
                cmd = new SQLiteCommand(connection);
                cmd.CommandText = createTableQuery;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.CreateStructure:" + ex.Message);
            }
            return false;
        }
        public enum settingKey
        {
            NAN,
            editDeviceControl_descriptionHide,
            editDeviceControl_description1Hide,
            editDeviceControl_description2Hide,
            editDeviceControl_description3Hide,
            editDeviceControl_descriptionName,
            editDeviceControl_description1Name,
            editDeviceControl_description2Name,
            editDeviceControl_description3Name,
            Developer_WiFi_OFF

        };

        private void BufforAll()
        {
            // The buffer is replaced, not merged, so anything Set before Open is discarded.
            bufferList = new Dictionary<settingKey, Object>();

            SQLiteDataReader reader = null;
            SQLiteCommand command = null;
            try
            {
                command = new SQLiteCommand();
                command.Connection = connection;
                command.CommandText = "SELECT * FROM `" + tableSettings + "`;";

                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        // Column 1 is SET_Key and column 2 is SET_Value. A name that does not
                        // exactly match a settingKey member (case-sensitive) throws, and so does a
                        // repeated key; the empty catch skips both, so the first row for a key
                        // wins.
                        bufferList.Add((settingKey)Enum.Parse(typeof(settingKey), reader.GetString(1), false), reader[2]);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("ApplicationSettingClass.Bufffer:" + ex.Message);
            }
            // The reader and command are released here, after the catch has logged any failure.
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
            if (command != null)
            {
                command.Dispose();
                command = null;
            }


        }
        public Boolean FileConfigurationExists
        {
            get
            {
                return System.IO.File.Exists(filename);
            }
        }
        public void SaveBuffer()
        {
            // An empty or null buffer, such as after ClearBuffer or Dispose, deletes the database
            // file instead of writing an empty table.
            if (bufferList == null || bufferList.Count == 0)
            {
                if (System.IO.File.Exists(filename)) System.IO.File.Delete(filename);
                return;
            }

            // If both the plain and the password open fail, the exception is not caught here and
            // reaches the caller.
            connection = new SQLiteConnection(BuildConnectionString(false));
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

            // Needed because the file may be new, for example after an empty save deleted it.
            CreateStructure();
            SQLiteTransaction transaction = null;
            try
            {
                transaction = connection.BeginTransaction();
                SQLiteCommand command = new SQLiteCommand();
                command.Connection = connection;
                command.Transaction = transaction;
                // All rows are deleted and the buffer reinserted inside one transaction, so the
                // table mirrors the buffer exactly. On failure the rollback keeps the previous
                // rows.
                command.CommandText = "DELETE FROM `" + tableSettings + "`";
                command.ExecuteNonQuery();

                foreach (KeyValuePair<settingKey, Object> v in bufferList)
                {
                    command.CommandText = "INSERT INTO `" + tableSettings + "` (`SET_Key`,`SET_Value`) VALUES (@SET_Key,@SET_Value)";
                    command.Parameters.Clear();
                    command.Parameters.Add("@SET_Key", DbType.String);
                    command.Parameters.Add("@SET_Value", DbType.String);

                    command.Parameters["@SET_Key"].Value = v.Key.ToString();
                    // Each value is written with ToString; values from the Set overloads are
                    // already strings, so a float 2.5 is stored as 2.5.
                    command.Parameters["@SET_Value"].Value = v.Value.ToString();
                    command.ExecuteNonQuery();
                }
                command.Dispose();
                command = null;
                transaction.Commit();


            }
            catch (Exception ex)
            {
                if (transaction != null) transaction.Rollback();
                Logger.WriteError("ApplicationSettingClass.SaveBuffer:" + ex.Message);
            }
            // The connection is closed whether or not the transaction committed; errors were only
            // logged.
            connection.Close();
            connection.Dispose();
            connection = null;
            
            return;


        }

        /// <summary>
        /// Czyszczenie bufffera
        /// </summary>
        public void ClearBuffer()
        {
            if (bufferList != null)
            {
                bufferList.Clear();
            }
        }


        /// <summary>
        /// Pobieranie ustawien z tablicy
        /// </summary>
        internal string Get(settingKey key)
        {
            return Get(key, null);
        }

        /// <summary>
        /// Pobieranie ustawien z tablicy
        /// </summary>
        internal string Get(settingKey key, string defaultValue)
        {
            // A missing key returns defaultValue, which is null for the one-argument overload. The
            // typed overloads depend on that null to fall back to their own default.
            if (bufferList.ContainsKey(key))
            {
                return bufferList[key].ToString();
            }
            return defaultValue;
        }
        /// <summary>
        /// Pobieranie ustawien z tablicy
        /// </summary>
        internal float Get(settingKey key, float defaultValue)
        {
            string _value = Get(key);
            try
            {
                // Parses with the invariant culture, matching Set(key, float). A missing key
                // passes null, which float.Parse rejects, so the catch returns the default. For
                // example, a stored 2.5 gives 2.5f, and a stored abc gives defaultValue.
                return float.Parse(_value, NumberFormatInfo.InvariantInfo);

            }
            catch
            {
                return defaultValue;
            }

        }


        /// <summary>
        /// Pobieranie ustawien z tablicy
        /// </summary>
        internal int Get(settingKey key, int defaultValue)
        {
            string _value = Get(key);
            try
            {
                if (_value == null)
                {
                    return defaultValue;
                }
                else
                {
                    // Parses with the current culture, matching the plain ToString in Set(key,
                    // int). A stored 12 gives 12; a stored 12.5 throws and gives defaultValue.
                    return Int32.Parse(_value);
                }
            }
            catch
            {

                return defaultValue;
            }
        }


        /// <summary>
        /// Pobieranie ustawien z tablicy
        /// </summary>
        internal Boolean Get(settingKey key, Boolean defaultValue)
        {
            string _value = Get(key);
            try
            {
                if (_value == null)
                {
                    return defaultValue;
                }
                else
                {
                    // Compares exactly with bool.TrueString, which Set(key, Boolean) writes. Any
                    // other stored text, including lower-case true, reads as false rather than as
                    // the default.
                    return (_value == bool.TrueString);
                }
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Pobieranie ustawien z tablicy
        /// </summary>
        internal DateTime Get(settingKey key, DateTime defaultValue)
        {
            string _value = Get(key);
            try
            {
                if (_value == null)
                {
                    return defaultValue;
                }
                else
                {
                    // Using the invariant culture here and in Set(key, DateTime) keeps stored
                    // dates readable under any regional settings.
                    return Convert.ToDateTime(_value, CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        ///  Zapisanie ustawienia w buforze
        /// </summary>
        internal void Set(settingKey key, String value)
        {
            if (bufferList.ContainsKey(key))
            {
                // value must not be null, because value.ToString() throws on null before anything
                // is stored.
                bufferList[key] = value.ToString();

            }
            else
            {

                bufferList.Add(key, value.ToString());
            }

        }
        /// <summary>
        ///  Zapisanie ustawienia w buforze
        /// </summary>
        internal void Set(settingKey key, float value)
        {

            if (bufferList.ContainsKey(key))
            {
                // The invariant form always uses a dot as the decimal separator, which Get(key,
                // float) parses back on any culture.
                bufferList[key] = value.ToString(CultureInfo.InvariantCulture);

            }
            else
            {
                bufferList.Add(key, value.ToString(CultureInfo.InvariantCulture));
            }

        }

        /// <summary>
        ///  Zapisanie ustawienia w buforze
        /// </summary>
        internal void Set(settingKey key, int value)
        {

            if (bufferList.ContainsKey(key))
            {
                bufferList[key] = value.ToString();

            }
            else
            {
                bufferList.Add(key, value.ToString());
            }

        }

        /// <summary>
        ///  Zapisanie ustawienia w buforze
        /// </summary>
        internal void Set(settingKey key, Boolean value)
        {

            if (bufferList.ContainsKey(key))
            {

                bufferList[key] = value.ToString();

            }
            else
            {
                bufferList.Add(key, value.ToString());
            }

        }
        /// <summary>
        ///  Zapisanie ustawienia w buforze
        /// </summary>
        internal void Set(settingKey key, DateTime value)
        {

            if (bufferList.ContainsKey(key))
            {
                bufferList[key] = value.ToString(CultureInfo.InvariantCulture);

            }
            else
            {
                bufferList.Add(key, value.ToString(CultureInfo.InvariantCulture));
            }

        }
        /// <summary>
        /// Odlaczanie bazy danych
        /// </summary>
        public void Dispose()
        {
            // After this, bufferList is null, so Get and Set throw until Open builds a new buffer.
            if (bufferList != null)
            {
                bufferList.Clear();
                bufferList = null;
            }

            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }
            GC.Collect();
        }

    }
}
