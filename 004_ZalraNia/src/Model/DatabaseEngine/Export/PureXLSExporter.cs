/*
 * Writes a tree of nodes and their tests into a legacy Excel workbook through the Jet OLE DB
 * provider. ExportToExcell copies an embedded workbook template to the target path and opens it.
 * PrepareTable then inserts one header row of translated column names, and AddItemRow walks the
 * tree recursively. For each exported node, InsertCommandBuilder turns the selected ExportLink
 * fields into one composite-format insert string per test, or a single string when the node has no
 * tests. AddItemRow re-issues each string as a parameterized insert. Header and data rows come
 * from the same selected fields with the same date/time split, padded out to 127 cells.
 */
namespace ZalraNia.Model.DatabaseEngine.Export
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Data.OleDb;
    using System.Reflection;
    using ZalraNia.Model.Structure;
    using ZalraNia.Model.SettingsProvider;
    using ZalraNia.Helpers.Tools;

    public class PureXLSExporter
    {

        #region fileds

        /// <summary>
        /// Sources that can be exported. InsertCommandBuilder walks these in declaration order and
        /// matches each one to an ExportLink by SourceName, so this order sets the column order of
        /// data rows. Tests and TestTypes must stay last, because per-test values are written into
        /// the trailing cells of a row.
        /// </summary>
        public enum TableName
        {
            Node, NodeDescription, Tests, TestTypes
        }

        /// <summary>
        /// Names compared through ToString with LinkRow.Name. InsertCommandBuilder uses Inspector
        /// and TestingDevice to pick test values that come from related objects rather than plain
        /// properties of Test.
        /// </summary>
        public enum FixedFields
        {
            Id, Name, Localization, AddDate, ReTestDate, Evaluation, TestingDevice, Inspector, TestDate, Date
        }

        /// <summary>
        /// Export selection: which sources, and which of their fields, are written. It stays null
        /// after the parameterless constructor. PrepareTable then writes only the customer columns,
        /// while in InsertCommandBuilder the Where call throws inside the try, so the error is
        /// logged and no rows are returned.
        /// </summary>
        private List<ExportLink> _tableLinks;

        /// <summary>
        /// Public instance properties of Tree and Test. They are matched by name against
        /// LinkRow.Name so node and test values can be read by reflection.
        /// </summary>
        private PropertyInfo[] treeFields = typeof(Tree).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        private PropertyInfo[] testFields = typeof(Test).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        #endregion fields

        public PureXLSExporter() { }

        public PureXLSExporter(List<ExportLink> TableLinks)
            : this()
        {
            _tableLinks = TableLinks;
        }
        /// <summary>
        /// removing unimportant chars
        /// to make column names
        /// </summary>
        /// <param name="value">name</param>
        /// <returns>"normalized" column name</returns>
        private string NormalizeString(string value)
        {
            // Example: "Test Date." becomes "TestDate". Null or empty input gives an empty key.
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Replace("\\", "");
                value = value.Replace("/", "");
                value = value.Replace(".", "");
                value = value.Replace(",", "");
                value = value.Replace(" ", "");
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Preparing the table
        /// </summary>
        /// <param name="connection">oledb connection to the xls file</param>
        private void PrepareTable(OleDbConnection connection)
        {
            // Builds the header row. OleDb binds ? markers by position, so each parameter must be
            // added in the same order as its ? in the text. The first two parameters carry the
            // localized customer name and id labels.
            OleDbCommand cmd = connection.CreateCommand();

            cmd.CommandText = "Insert Into `ZalraNia$` VALUES (?,?,";
            cmd.Parameters.AddWithValue("@CustomerName", ZalraNiaSettings.Lang.ReadValue("ImportGrid", "CustomerName") ?? string.Empty);
            cmd.Parameters.AddWithValue("@CustomerId", ZalraNiaSettings.Lang.ReadValue("ImportGrid", "CustomerId") ?? string.Empty);


            StringBuilder sb = new StringBuilder();
            // Starts at 2 for the two customer columns already in the statement. It counts every
            // header cell, including literal 'Time' cells, and is passed on as the number of used
            // columns.
            int fieldCounter = 2;//column count index

            if (_tableLinks != null)
            {
                // Columns here follow the list order of _tableLinks, while InsertCommandBuilder
                // orders data by the TableName enum. Headers sit above their values only when the
                // list holds the sources in that same order.
                foreach (ExportLink link in _tableLinks)
                {
                    if (link.IsSelected)
                    {
                        foreach (LinkRow lr in link.Fields)
                        {
                            if (lr.IsSelected)
                            {
                                string key = NormalizeString(lr.Name);

                                // Lookup tries the bare key, then the MainReportGrid section, then
                                // Translations. Braces are stripped from a hit. With no hit, the
                                // raw field name is logged and used as the header.
                                string translation = ZalraNiaSettings.Lang.ReadValue(key);
                                if (string.IsNullOrEmpty(translation))
                                {
                                    translation = ZalraNiaSettings.Lang.ReadValue("MainReportGrid", key);
                                }
                                if (string.IsNullOrEmpty(translation))
                                {
                                    translation = ZalraNiaSettings.Lang.ReadValue("Translations", key);
                                }

                                if (!string.IsNullOrEmpty(translation))
                                {
                                    translation = translation.Replace("{", "");
                                    translation = translation.Replace("}", "");
                                }
                                if (string.IsNullOrEmpty(translation))
                                {
                                    Logger.LogInfo( String.Format("Could not found translation for {0} at XLS exporter", lr.Name));
                                    translation = lr.Name;
                                }
                                sb.Append("?,");
                                cmd.Parameters.AddWithValue("@Field" + fieldCounter.ToString(), translation ?? string.Empty);

                                // A date field gets an extra literal 'Time' header because data
                                // rows split it into date and time cells.
                                if (HasTimeColumn(lr.Name))
                                {
                                    // Written as a literal rather than a parameter, so it adds
                                    // nothing to Parameters but still takes a column in the count.
                                    sb.Append("'Time',");
                                    fieldCounter++;
                                }
                                fieldCounter++;
                            }
                        }
                    }
                }
            }

            cmd.CommandText += sb.ToString();
            
            // Example: with 5 used columns the statement gains 122 "' '," cells plus ");", giving
            // 127 cells. The next line removes the comma left before ")".
            cmd.CommandText = PureXLSExporter.ApplyRestOfEmptyData(fieldCounter, cmd.CommandText);
            cmd.CommandText = cmd.CommandText.Remove(cmd.CommandText.LastIndexOf(","), 1);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// early excel versions did not fit well with some functions
        /// if the not all the rows had information at particaular fileds.
        /// This function compliments the output row as required.
        /// </summary>
        /// <param name="LastColumnIndex">index of the last column inserted so far</param>
        /// <param name="Command">the string that holds the command should be appeded with the additional placeholders</param>
        /// <returns>the new command string should be appended with the additional placeholders </returns>
        private static string ApplyRestOfEmptyData(int LastColumnIndex, string Command)
        {
            // Some callers pass text whose last comma was already removed; this puts a separator
            // back before the padding.
            if (!Command.EndsWith(","))
            {
                Command += ",";
            }
            // One "' '," cell is added per free column up to 127. A LastColumnIndex above 127
            // makes the count negative, and the string constructor throws
            // ArgumentOutOfRangeException. The result always ends in ",);", so callers remove that
            // last comma.
            string emptyData = new string('\r', 127 - LastColumnIndex);
            return Command + emptyData.Replace("\r", "\' \',") + ");";
        }

        /// <summary>
        /// A date field takes a date and a time column; a name containing "re" anywhere, such as
        /// ReTestDate, takes only one.
        /// </summary>
        private static bool HasTimeColumn(string fieldName)
        {
            return fieldName.ToLower().Contains("date") && !fieldName.ToLower().Contains("re");
        }

        /// <summary>
        /// Exports the data to excell file asynchronously
        /// </summary>
        /// <param name="Customer"></param>
        /// <param name="Root">1000 customer node</param>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public Task ExportToExcell(Tree Customer, Tree Root, string FilePath)
        {
            // Runs the whole export on a thread-pool task. An escaping exception, such as a null
            // stream from a missing template resource or a locked target file, faults the returned
            // Task instead of reaching the caller directly.
            return Task.Factory.StartNew(() =>
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string resource = "ZalraNia.Data.PureAwesomeEpicXLS.xls";
                using (var input = assembly.GetManifestResourceStream(resource))
                {

                    // FileMode.Create overwrites an existing file, so every export starts from a
                    // fresh copy of the embedded template.
                    using (var output = new FileStream(FilePath, FileMode.Create))
                    {
                        input.CopyTo(output);
                    }
                }
                // Jet 4.0 with Excel 8.0 opens the .xls format. HDR=YES treats the sheet's first
                // row as column names, so inserts are appended below it.
                using (OleDbConnection connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source='" + FilePath + "';Extended Properties='Excel 8.0;HDR=YES'"))
                {
                    connection.Open();
                    // PrepareTable runs before any data insert, so the translated header row is
                    // the first row added.
                    PrepareTable(connection);

                    PropertyInfo[] treeFields = typeof(Tree).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo[] testFields = typeof(Test).GetProperties(BindingFlags.Public | BindingFlags.Instance);


                    // Recursion starts at Root. Customer is passed unchanged to every level and
                    // supplies the first two cells of each row.
                    AddItemRow(connection, Root, Customer);

                }

            });
        }

        /// <summary>
        /// Simple method to recevie a date realted string from
        /// given input value.
        /// The input value as such could have a DateTime type or
        /// a nullable DateTime type.
        /// </summary>
        /// <param name="value">DateTime or nullable DateTime</param>
        /// <returns>date string of a null empty string</returns>
        private string GetDate(Object value)
        {
            // A boxed DateTime, or a DateTime? that has a value, passes the as DateTime? test.
            // DateTime.MinValue maps to an empty cell; other dates use the current culture's short
            // date pattern. Non-date input or any exception gives an empty string.
            try
            {
                if ((value as DateTime?).HasValue)
                {
                    DateTime? date = value as DateTime?;

                    if (date.HasValue && date.Value > DateTime.MinValue)
                    {
                        return date.Value.ToShortDateString();
                    }
                    return string.Empty;
                }

                if (value is DateTime)
                {
                    return ((DateTime)value).ToShortDateString();
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Simple method to recevie time realted string from
        /// given input value.
        /// The input value as such could have a DateTime type or
        /// a nullable DateTime type.
        /// </summary>
        /// <param name="value">DateTime or nullable DateTime</param>
        /// <returns>time string of a null empty string</returns>
        private string GetTime(Object value)
        {
            // Unlike GetDate, there is no DateTime.MinValue check, so that value still yields a
            // midnight time string in the current culture's short time pattern.
            try
            {
                if ((value as DateTime?).HasValue)
                {
                    DateTime? date = value as DateTime?;

                    if (date.HasValue)
                    {
                        return date.Value.ToShortTimeString();
                    }
                    return string.Empty;
                }

                if (value is DateTime)
                {
                    return ((DateTime)value).ToShortTimeString();
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the data-row statements for one node. sb collects a composite format string of
        /// quoted {n} placeholders. tree_sb collects the node's own cells as comma-separated text.
        /// tests_result collects each test's cells in field order. Example: selecting Name and
        /// AddDate on Node gives placeholders {2}, {3} and {4}, with the date taking two, and
        /// fieldIndex ends at 5.
        /// </summary>
        private List<string> InsertCommandBuilder(Tree Node, Tree Customer)
        {
            List<string> result = new List<string>();
            StringBuilder sb = new StringBuilder();
            StringBuilder tree_sb = new StringBuilder();
            Dictionary<Test, List<string>> tests_result = new Dictionary<Test, List<string>>();

            sb.Append("Insert into `ZalraNia$` Values('{0}','{1}',");
            int fieldIndex = 2;// preserved indexes {0} and {1} the rest is relative to this
            try
            {
                foreach (TableName table in Enum.GetValues(typeof(TableName)))
                {
                    ExportLink link = _tableLinks.Where(l => l.SourceName == table.ToString()).FirstOrDefault();
                    if (link != null && link.IsSelected)
                    {
                        foreach (LinkRow linkedfield in link.Fields)
                        {

                            if (linkedfield.IsSelected)
                            {
                                // Placeholder numbering follows the same count as PrepareTable,
                                // with an extra placeholder for a date field's time cell.
                                sb.Append("'{" + fieldIndex.ToString() + "}',");
                                if (HasTimeColumn(linkedfield.Name))
                                {
                                    fieldIndex++;
                                    sb.Append("'{" + fieldIndex.ToString() + "}',");
                                }
                                PropertyInfo treeProp = null;
                                switch (table)
                                {
                                    case TableName.Node:
                                        // Each cell appended to tree_sb is followed by a comma,
                                        // and the cells for a field must match the placeholders
                                        // just added. A date adds two cells unless the name
                                        // contains "re", and a null adds " , ," for a time-split
                                        // field.
                                        treeProp = treeFields.Where(f => f.Name == linkedfield.Name).FirstOrDefault();
                                        if (treeProp != null)
                                        {
                                            Object value = treeProp.GetValue(Node, null);
                                            if (value != null && ((value as DateTime?).HasValue || value is DateTime) )
                                            {
                                                if (!linkedfield.Name.ToLower().Contains("re"))// this kills Revised 
                                                {
                                                    tree_sb.Append(GetDate(value) + ", " +
                                                        GetTime(value) + ", ");
                                                    // This break leaves the switch and skips the
                                                    // single-date branch below; fieldIndex is still
                                                    // advanced after the switch.
                                                    break;
                                                }
                                                
                                            }
                                            if (value != null && ((value as DateTime?).HasValue || value is DateTime)) 
                                            { 
                                                    tree_sb.Append(GetDate(value) + ", ");
                                                    break;
                                            }
                                            else
                                            {
                                                if (value != null)
                                                {
                                                    // NormaliseString turns commas and dots into spaces,
                                                    // so one value cannot become several cells when
                                                    // tree_sb is later split on commas.
                                                    tree_sb.Append(NormaliseString(value.ToString()) + ",");
                                                }
                                                else
                                                {
                                                    tree_sb.Append(HasTimeColumn(linkedfield.Name) ? " , ," : " ,");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            tree_sb.Append(" ,");
                                        }
                                        break;
                                    case TableName.Tests:
                                        // Each test of the node gets its own list, filled with one
                                        // entry per selected field (two for a date with time).
                                        // Each list therefore lines up with the test-field
                                        // placeholders.
                                        if (Node.Tests != null && Node.Tests.Count > 0)
                                        {
                                            foreach (Test test in Node.Tests)
                                            {
                                                if (!tests_result.ContainsKey(test))
                                                {
                                                    tests_result.Add(test, new List<string>());
                                                }
                                                if (linkedfield.Name == PureXLSExporter.FixedFields.Inspector.ToString())
                                                {
                                                    // The inspector cell is the name and surname, and
                                                    // the device cell is the meter's serial number. Each
                                                    // is empty when the related object is absent.
                                                    string inspector = test.Inspector != null ? test.Inspector.Name + " " + test.Inspector.Surrname : "";
                                                    tests_result[test].Add(inspector);
                                                    continue;
                                                }
                                                if (linkedfield.Name == PureXLSExporter.FixedFields.TestingDevice.ToString())
                                                {
                                                    string device = test.Meter != null ? test.Meter.SerialNo : "";
                                                    tests_result[test].Add(device);
                                                    continue;
                                                }

                                                treeProp = testFields.Where(f => f.Name == linkedfield.Name).FirstOrDefault();
                                                if (treeProp != null)
                                                {

                                                    Object value = treeProp.GetValue(test, null);
                                                    if (value != null && ((value as DateTime?).HasValue || value is DateTime))
                                                    {
                                                        tests_result[test].Add(GetDate(value));
                                                        if (!linkedfield.Name.ToLower().Contains("re"))
                                                        {
                                                            tests_result[test].Add(GetTime(value));
                                                        }
                                                        continue;
                                                    }

                                                    if (value != null)
                                                    {
                                                        tests_result[test].Add(value.ToString());
                                                    }
                                                    else
                                                    {
                                                        tests_result[test].Add(" ");
                                                        if (HasTimeColumn(linkedfield.Name))
                                                            tests_result[test].Add(" ");
                                                    }
                                                }
                                                else
                                                {
                                                    tests_result[test].Add(" ");
                                                }
                                            }
                                        }
                                        break;
                                    case TableName.NodeDescription:
                                        // Values come from Node.Values by key. A null Value
                                        // becomes an empty cell, commas become spaces to keep the
                                        // cell count, and a missing key gives a blank cell.
                                        TreeValue value1 = Node.Values.Where(v => v.Key == linkedfield.Name).FirstOrDefault();
                                        if (value1 != null)
                                        {
                                            tree_sb.Append((value1.Value + "").Replace(",", " ") + ",");
                                        }
                                        else
                                        {
                                            tree_sb.Append(" ,");
                                        }
                                        break;
                                    case TableName.TestTypes:
                                        if (Node.Tests != null && Node.Tests.Count > 0)
                                        {
                                            foreach (Test test in Node.Tests)
                                            {
                                                if (!tests_result.ContainsKey(test))
                                                {
                                                    tests_result.Add(test, new List<string>());
                                                }
                                                // Picks the first electrical test whose Type equals
                                                // the field name. Example: result "0.4" with limit
                                                // "1" gives "0.4 Limit 1"; an empty limit gives just
                                                // the result.
                                                ElectricalTest electricalTest = test.ElectricalTests.Where(t => t.Type == linkedfield.Name).FirstOrDefault();
                                                if (electricalTest != null)
                                                {
                                                    tests_result[test].Add(electricalTest.MainResult + (!string.IsNullOrEmpty(electricalTest.MainLimit)? " Limit " + electricalTest.MainLimit : ""));
                                                }
                                                else
                                                {
                                                    tests_result[test].Add(" ");
                                                }
                                            }
                                        }
                                        break;
                                }
                                fieldIndex++;
                            }
                        }
                    }
                }
                if (tests_result.Keys.Count > 0)
                {
                    // The row starts with the customer name and short name, then the node cells.
                    // Splitting on commas leaves an empty last element from the trailing comma.
                    string customerString = NormaliseString(Customer.Name) + "," + NormaliseString(Customer.ShortName) + "," + tree_sb.ToString();
                    string[] customerFields = customerString.Split(new char[] { ',' });
                    string command = sb.ToString();
                    // Drops the comma after the last placeholder; ApplyRestOfEmptyData puts one
                    // back before the padding.
                    command = command.Remove(command.LastIndexOf(","));
                    // Sized to the placeholder count, so String.Format has a value for every {n}.
                    // The array is reused across tests, and each test overwrites the same tail
                    // slots.
                    string[] rowFields = new string[fieldIndex];
                    customerFields.CopyTo(rowFields, 0);
                    foreach (Test test in tests_result.Keys)
                    {
                        int i = 0;
                        // Test cells fill the last slots. Example: with fieldIndex 7 and 3 test
                        // cells, they go to slots 4, 5 and 6, after the customer and node cells.
                        int freeIndexes = fieldIndex - tests_result[test].Count;
                        for (int j = freeIndexes; j < fieldIndex; j++)
                        {
                            rowFields[j] = tests_result[test][i];
                            i++;
                        }
                        // Fills the placeholders and pads the row to 127 cells; the next line
                        // drops the comma before ")".
                        string intoTable = PureXLSExporter.ApplyRestOfEmptyData(rowFields.Length, String.Format(command, rowFields));//means 127 is the max number of placeholders
                        intoTable = intoTable.Remove(intoTable.LastIndexOf(","), 1);
                        result.Add(intoTable);
                    }

                }
                else
                {
                    // 2 is the initial field index
                    string customerString = NormaliseString(Customer.Name) + "," + NormaliseString(Customer.ShortName) + "," + tree_sb.ToString();
                    string command = sb.ToString();
                    command = command.Remove(command.LastIndexOf(","));
                    string[] rowFields = new string[fieldIndex];
                    string[] customerFields = customerString.Split(new char[] { ',' });
                    // The split text can be one element longer than the placeholder count because
                    // of the trailing empty element. The array grows to hold it, and String.Format
                    // ignores the extra value.
                    if (customerFields.Length > rowFields.Length)
                    {
                        rowFields = new string[customerFields.Length];

                    }
                    customerFields.CopyTo(rowFields, 0);
                    // Placeholders past the node cells get a single space, for example selected
                    // test fields on a node without tests.
                    for (int i = customerFields.Length; i < fieldIndex; i++)
                    {
                        rowFields[i] = " ";
                    }
                    string intoTable = PureXLSExporter.ApplyRestOfEmptyData(rowFields.Length - 2, String.Format(command, rowFields));//means 127 is the max number of placeholders
                    intoTable = intoTable.Remove(intoTable.LastIndexOf(","), 1);
                    result.Add(intoTable);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and any rows finished before it are returned. With none
                // finished, the node adds nothing to the sheet.
                Logger.LogError(ex);
            }
            return result;
        }

        private string NormaliseString(string Input)
        {
            // Input must not be null. Example: "1,5.2" becomes "1 5 2".
            return Input.Replace(",", " ").Replace(".", " ");
        }

        /// <summary>
        /// Writes rows for Customer, Device and UserDefined nodes, then recurses into their
        /// children. A UserDefined node whose TemplateId matches no template in the settings writes
        /// nothing, but its children are still visited. The connection is closed and reopened
        /// before each child.
        /// </summary>
        private void AddItemRow(OleDbConnection connection, Tree Node, Tree Customer)
        {
            if (Node != null)
            {

                if (Node.Type == TreeType.Customer ||
                    Node.Type == TreeType.Device ||
                    Node.Type == TreeType.UserDefined)
                {
                    if (Node.Type == TreeType.UserDefined)
                    {
                        var x_template = ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == Node.TemplateId).FirstOrDefault();
                        if (x_template == null)
                        {
                            if (Node.Childs != null && Node.Childs.Count > 0)
                            {
                                foreach (Tree child in Node.Childs)
                                {
                                    connection.Close();
                                    connection.Open();
                                    AddItemRow(connection, child, Customer);
                                }
                            }
                            return;
                        }
                    }

                    foreach (string cmdStr in InsertCommandBuilder(Node, Customer))
                    {
                        try
                        {
                            StringBuilder sb = new StringBuilder();
                            OleDbCommand inserter = connection.CreateCommand();
                            inserter.CommandText = cmdStr;
                            // Strips the statement back to its comma-separated values and rebuilds
                            // it with @0, @1 and so on as parameters. OleDb binds these by
                            // position, so the parameter list follows the split order.
                            string test = inserter.CommandText.Replace("Insert into `ZalraNia$` Values(", "").Replace(");", "");
                            sb.Append("Insert into `ZalraNia$` Values(");
                            string[] values = test.Split(new char[] { ',' });
                            List<OleDbParameter> parameters = new List<OleDbParameter>();
                            int j = 0;
                            foreach (string value in values)
                            {
                                // Values past the 127th are dropped, which keeps every row to 127
                                // cells.
                                if (j < 127)
                                {
                                    // Quotes left from the format string and any "RCD_" text are
                                    // removed. A value over 250 characters is cut: a 300-character
                                    // value becomes its first 250 plus "...", 253 in all.
                                    string val = value.Replace("'", "").Replace("RCD_", "");
                                    if (val.Length > 250)
                                    {
                                        val = val.Substring(0, 250) + "...";
                                    }
                                    sb.Append("@" + j.ToString() + ",");
                                    parameters.Add(new OleDbParameter("@" + j.ToString(), OleDbType.VarChar, -1));
                                    parameters[parameters.Count - 1].Value = val;
                                    j++;
                                }

                            }
                            inserter.CommandText = sb.ToString();
                            inserter.CommandText = inserter.CommandText.Remove(inserter.CommandText.LastIndexOf(","), 1) + ");";
                            inserter.Parameters.AddRange(parameters.ToArray());
                            inserter.ExecuteNonQuery();
                            parameters.Clear();
                        }
                        catch (Exception ex)
                        {
                            // A failed row is logged, and the remaining statements still run.
                            Logger.LogError(ex);
                        }

                    }

                    if (Node.Childs != null && Node.Childs.Count > 0)
                    {
                        foreach (Tree child in Node.Childs)
                        {
                            connection.Close();
                            connection.Open();
                            AddItemRow(connection, child, Customer);
                        }
                    }
                    return;
                }
            }
            if (Node.Childs != null && Node.Childs.Count > 0)
            {
                foreach (Tree child in Node.Childs)
                {
                    connection.Close();
                    connection.Open();
                    AddItemRow(connection, child, Customer);
                }
            }

        }

    }
}
