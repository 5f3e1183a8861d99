/*
 * Imports a set of legacy Jet (.mdb) databases into the application's customer, device and test
 * model. Every source table is read into memory through OleDb, and rows are then matched by key
 * columns in nested loops. ReadMainDataBase reads `Firmy` from the file given to the constructor,
 * turns each row's first column into a sibling folder path, and calls ReadSingleStructure once per
 * folder. That method builds a customer Tree per `Wydzialy` row, attaches matching `Narzedzia`
 * rows as devices, and attaches matching `Pomiary` rows as Tests, which MadeTest and ParseTests
 * build. The translation XML loaded in the constructor supplies labels through GetTranslation, and
 * each customer is written through the context that PrepareCustomerContext returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Properties;
using System.Xml;
using System.Globalization;

namespace ZalraNia.ViewModel.Importer
{
    /// <summary>
    /// Holds the path of the main database and the translation XML for one import run.
    /// ReadMainDataBase is the entry point, and the private helpers are called from it in a fixed
    /// order. Instances share the Inspectors set of ZalraNiaSettings.SettingsContext, which
    /// MadeTest writes to during the import.
    /// </summary>
    public class AccessImporterViewModel : ObservableObject
    {
        /// <summary>
        /// Full path of the main .mdb file. It is used as the Data Source of the first connection,
        /// and it is split on '\' to find the folders that hold each customer's databases.
        /// </summary>
        private string path;
        /// <summary>
        /// Loaded once in the constructor. GetTranslation reads it for every Mode and Type label
        /// that ParseTests and CreateIPEMeasurement add.
        /// </summary>
        private XmlDocument _translations;
        /// <summary>
        /// Overwritten by every ReadSingleClient call, so after an import it holds the name of the
        /// last `Wydzialy` row that was read.
        /// </summary>
        private string fileName;

        /// <summary>
        /// The path is stored without any check. It is only opened later, when ReadMainDataBase
        /// runs.
        /// </summary>
        public AccessImporterViewModel(string path)
        {
            this.path = path;
            _translations = new XmlDocument();
            // The setting must hold well-formed XML with a root element. LoadXml throws on
            // malformed text, so a bad setting makes construction fail before any database is
            // touched.
            _translations.LoadXml(Settings.Default.AccessImporterViewModel);
        }

        /// <summary>
        /// Any exception thrown here or deeper is caught at the bottom of this method. That
        /// includes ReadSingleStructure and everything it calls for any customer folder. The
        /// exception stops the remaining folders, and folders handled before the failure are not
        /// undone by this method. The caller gets no return value or exception, so the log is the
        /// only sign of failure.
        /// </summary>
        public void ReadMainDataBase()
        {
            // Uses the Jet 4.0 OLE DB provider. The path is pasted into the string as it is, so a
            // path containing ';' would change how the connection string is read.
            string connectionStringDataBase = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + this.path +
                                              ";Persist Security Info=False;";

            try
            {
                OleDbConnection connectionDataBase = new OleDbConnection();
                connectionDataBase.ConnectionString = connectionStringDataBase;
                // Breaks the path into segments, for example "C:\Data\Main.mdb" gives "C:", "Data"
                // and "Main.mdb".
                string[] sizes = path.Split(new char[] { '\\' });
                // Takes the file name up to its first dot, for example "Main.mdb" gives "Main" and
                // "a.b.mdb" gives "a".
                string name = sizes.Last().Split(new char[] { '.' }).First();

                string pathToCustomers = "";

                // Rebuilds the directory of the main file with a trailing backslash by joining
                // every segment except the last. "C:\Data\Main.mdb" gives "C:\Data\". A path with
                // no backslash gives an empty string, so the customer folders are then resolved
                // against the working directory.
                for (int i = 0; i < sizes.Count() - 1; i++)
                {
                    pathToCustomers += sizes.GetValue(i);
                    pathToCustomers += "\\";
                }

                // This is the first call that touches the provider. If the Jet provider is missing
                // or the file cannot be opened, the exception goes straight to the catch below.
                connectionDataBase.Open();

                OleDbCommand commandDataMaint = connectionDataBase.CreateCommand();
                commandDataMaint.CommandText = "SELECT * FROM `Firmy`"; //Added quotes around Table name
                // SequentialAccess makes the reader stream columns in order. DataTable.Load still
                // copies the whole table into memory before the loop starts.
                OleDbDataReader odrdb = commandDataMaint.ExecuteReader(CommandBehavior.SequentialAccess);
                DataTable customerTable = new DataTable();
                customerTable.Load(odrdb);

                // Each `Firmy` row names one customer folder, and the folders are imported one
                // after another in table order.
                foreach (DataRow customer in customerTable.Rows)
                {

                    // The first column must hold a non-null int, otherwise Field<int> throws and
                    // the catch ends the whole import. A code of 5 under "C:\Data\" gives the
                    // folder "C:\Data\5\".
                    int kod = customer.Field<int>(0);
                    string pathToStructure = pathToCustomers.ToString() + kod.ToString() + "\\";
                    ReadSingleStructure(pathToStructure);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged instead of rethrown. These two info lines come before the
                // exception details so a reader of the log sees the context first.
                Logger.LogInfo("Import old DataBase failed");
                Logger.LogInfo("Maybe You need to download AccessDatabaseEngine: https://www.microsoft.com/en-us/download/confirmation.aspx?id=23734");
                Logger.LogError(ex);
            }


        }

        /// <summary>
        /// Imports one customer folder. It expects the folder to contain N00.mdb with table
        /// `Pomiary`, and Struktura.mdb with tables `Wydzialy`, `Narzedzia` and `Settings`. All
        /// four tables are loaded completely first, and the rows are then matched in memory.
        /// Nothing here catches exceptions, so any failure, such as a missing file, a null key or a
        /// cast error, goes up to ReadMainDataBase and stops the remaining folders.
        /// </summary>
        private void ReadSingleStructure(string pathToStructure)
        {
            // The file names are fixed and are appended directly, so pathToStructure must end with
            // a backslash. ReadMainDataBase always builds it that way.
            string pathToStructureStructure = pathToStructure + @"N00.mdb";
            string pathToStructureSettings = pathToStructure + @"Struktura.mdb";

            string connectionStringDataBaseSettings = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
                                                      pathToStructureSettings + ";Persist Security Info=False;";

            string connectionStringDataBaseStructure = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
                                                       pathToStructureStructure + ";Persist Security Info=False;";

            // This connection serves only the measurement table. Open throws if N00.mdb is absent
            // from the folder.
            OleDbConnection connectionStorage = new OleDbConnection();
            connectionStorage.ConnectionString = connectionStringDataBaseStructure;
            connectionStorage.Open();
            OleDbCommand commandStroage = connectionStorage.CreateCommand();
            commandStroage.CommandText = "SELECT * FROM `Pomiary`"; //Added quotes around Table name
            OleDbDataReader opoms = commandStroage.ExecuteReader(CommandBehavior.SequentialAccess);
            DataTable m = new DataTable();
            // m holds every measurement row of the folder. The loops below scan all of it once for
            // each device row.
            m.Load(opoms);

            // One settings connection and one command are reused for three queries in turn. The
            // command text is replaced before each ExecuteReader call.
            OleDbConnection connectionSettings = new OleDbConnection();
            connectionSettings.ConnectionString = connectionStringDataBaseSettings;
            connectionSettings.Open();
            OleDbCommand commandSettings = connectionSettings.CreateCommand();
            commandSettings.CommandText = "SELECT * FROM `Wydzialy`"; //Added quotes around Table name
            OleDbDataReader opdb = commandSettings.ExecuteReader();
            DataTable wd = new DataTable();
            // wd holds one row per customer to create. Its WYDk_1_ID column is the key that device
            // rows point to through WYD_ID.
            wd.Load(opdb);

            commandSettings.CommandText = "SELECT * FROM `Narzedzia`"; //Added quotes around Table name
            opdb = commandSettings.ExecuteReader();
            DataTable n = new DataTable();
            // n holds every device row of the folder, for all customers and for the value -1. Each
            // customer pass scans the whole table.
            n.Load(opdb);

            commandSettings.CommandText = "SELECT * FROM `Settings`"; //Added quotes around Table name
            opdb = commandSettings.ExecuteReader(CommandBehavior.SequentialAccess);
            DataTable s = new DataTable();
            s.Load(opdb);

            // A second pair of connections to the same two files is opened for the per-key lookups
            // in GetDevices and GetTests. The using blocks dispose them even when an exception
            // leaves the loops early.
            using (OleDbConnection conn = new OleDbConnection(connectionStringDataBaseSettings))
            {
                using (OleDbConnection connStructure = new OleDbConnection(connectionStringDataBaseStructure))
                {
                    conn.Open();
                    connStructure.Open();

                    // Set when any device row has WYD_ID -1. After all customers are done, it
                    // decides whether an extra customer with empty fields is created to hold those
                    // devices.
                    bool unassignedDevicesToInsert = false;

                    foreach (DataRow c in wd.Rows)
                    {
                        // ReadSingleClient casts WYDk_1_ID to int and WYD_Enable to bool, so a
                        // null in either column throws here.
                        Tree newCustomer = ReadSingleClient(c);
                        // Each customer gets its own context. The ApplyChanges calls below go to
                        // this context, so the devices and tests must be attached to this
                        // customer's tree before those calls.
                        IDatabaseContext newCustomerContext = PrepareCustomerContext(newCustomer);

                        ///DEVICES
                        DataTable devices = GetDevices(conn, c["WYDk_1_ID"].ToString());

                        // The whole device table is scanned for every customer, so the work grows
                        // with the number of customers times the number of devices times the
                        // number of measurements.
                        foreach (DataRow n1 in n.Rows)
                        {
                            // A Tree is built for every device row on every pass. Only rows whose
                            // key matches the current customer are added to its Childs.
                            Tree newDevice = ReadSingleTool(n1);

                            // Both keys are compared as text, so an int 3 and a string "3" match.
                            // A null on either side becomes "" and matches only another null.
                            if (c["WYDk_1_ID"].ToString() == n1["WYD_ID"].ToString())
                            {
                                newCustomer.Childs.Add(newDevice);
                            }

                            // WYD_ID must hold an int. A null there throws InvalidCastException,
                            // which ends the whole folder.
                            if ((int) n1["WYD_ID"] == -1)
                            {
                                unassignedDevicesToInsert = true;
                            }
                            // Called after each device row, whether or not that row matched this
                            // customer.
                            newCustomerContext.ApplyChanges();

                            ///TEST
                            DataTable test = GetTests(connStructure, n1["NAZk_1_ID"].ToString());

                            // MadeTest and ParseTests run for every measurement row, before the
                            // NAZ_ID check. So a new inspector name in any row is saved to the
                            // settings database even when that row belongs to another device.
                            foreach (DataRow m1 in m.Rows)
                            {
                                Test newTest = MadeTest(m1, newDevice);
                                // Must run after MadeTest. ParseTests copies the Test's date onto
                                // each entry and may change the Test's Evaluation from PASS to
                                // FAIL.
                                List<ElectricalTest> tests = ParseTests(m1, newTest);

                                // Only measurement rows whose NAZ_ID text equals the device's
                                // NAZk_1_ID text become this device's tests. Their electrical
                                // entries are attached in the order ParseTests produced them.
                                if (m1["NAZ_ID"].ToString() == n1["NAZk_1_ID"].ToString())
                                {
                                    newDevice.Tests.Add(newTest);

                                    foreach (var electricalTest in tests)
                                    {
                                        newTest.ElectricalTests.Add(electricalTest);
                                    }
                                }
                                // Called once per measurement row, matched or not, through the
                                // current customer's context.
                                newCustomerContext.ApplyChanges();
                            }
                        }
                    }

                    // Runs at most once per folder, after every customer row has been handled, and
                    // only if some device row had WYD_ID -1.
                    if (unassignedDevicesToInsert)
                    {
                        /// unassigned CLIENT
                        Tree newCustomer = UnassignedClient();
                        // The extra customer is created through the same path as a regular one,
                        // with an empty name and empty contact fields.
                        IDatabaseContext newCustomerContext = PrepareCustomerContext(newCustomer);

                        ///DEVICES
                        DataTable devices = GetDevices(conn, "-1");
                        // Repeats the device and test matching for the fixed key "-1" instead of a
                        // customer key.
                        foreach (DataRow n11 in n.Rows)
                        {
                            Tree newDevice = ReadSingleTool(n11);

                            // The comparison is on text, so only a WYD_ID that prints as exactly
                            // "-1" matches.
                            if ("-1" == n11["WYD_ID"].ToString())
                            {
                                newCustomer.Childs.Add(newDevice);
                            }
                            // Called after each device row, matched or not, as in the customer
                            // loop.
                            newCustomerContext.ApplyChanges();

                            ///TEST
                            foreach (DataRow m1 in m.Rows)
                            {
                                // MadeTest runs for every measurement row here too, so unknown
                                // inspector names are saved again on this pass.
                                Test newTest = MadeTest(m1, newDevice);
                                List<ElectricalTest> tests = ParseTests(m1, newTest);

                                // Attaches measurements to the device by comparing NAZ_ID text
                                // with NAZk_1_ID text, as in the customer loop.
                                if (m1["NAZ_ID"].ToString() == n11["NAZk_1_ID"].ToString())
                                {
                                    newDevice.Tests.Add(newTest);

                                    foreach (var electricalTest in tests)
                                    {
                                        newTest.ElectricalTests.Add(electricalTest);
                                    }
                                }
                                // Called once per measurement row, matched or not.
                                newCustomerContext.ApplyChanges();
                            }
                        }

                        unassignedDevicesToInsert = true;
                    }
                    ///REST
                    foreach (DataRow se in s.Rows)
                    {
                        // Each `Settings` row is handed to ReadSingleSettings, which reads its Key
                        // and Val columns as text.
                        ReadSingleSettings(se);
                    }

                    // The two lookup connections are closed after every customer is done. The
                    // using blocks would also dispose them on an exception.
                    connStructure.Close();
                    conn.Close();

                }
            }
        }

        /// <summary>
        /// Maps one `Wydzialy` row to a customer Tree. It uses the default customer template and
        /// stores the contact columns as text values under fixed English keys.
        /// </summary>
        private Tree ReadSingleClient(DataRow client)
        {
            // A direct cast, so WYDk_1_ID must be a non-null int column.
            int departmentFk = (int) client["WYDk_1_ID"];
            // A direct cast, so WYD_Enable must be a non-null boolean column.
            bool active = (bool) client["WYD_Enable"];
            // ToString on a null column returns "", so missing text fields become empty values
            // instead of throwing.
            string name = client["WYD_Nazwa"].ToString();
            string city = client["WYD_Miasto"].ToString();
            string address = client["WYD_Ulica"].ToString();
            string zipCode = client["WYD_Kod"].ToString();
            string phone = client["WYD_Telefon"].ToString();
            string mail = client["WYD_Email"].ToString();
            object departament = client["WYD_DepartmentID"];

            // Keeps the most recent customer name on the instance. Each call replaces the value
            // set by the one before.
            fileName = name;
            // At least one template with ObjectType Customer and IsDefault must exist. Otherwise
            // FirstOrDefault yields null and reading its Id throws, which ends the import. If
            // several match, the first one the query returns is used.
            Template customerTemplate =
                ZalraNiaSettings.SettingsContext.Templates.Where(
                    t => t.ObjectType == ObjectType.Customer && t.IsDefault).FirstOrDefault();

            // Name and ShortName both come from WYD_Nazwa.
            Tree newCustomer = new Tree()
            {
                Type = TreeType.Customer,
                Name = name,
                ShortName = name,
                State = State.Normal,
                TemplateId = customerTemplate.Id,
            };

            // The "Id" value repeats ShortName, so a customer's Id and Name values are both its
            // WYD_Nazwa text.
            newCustomer.Values.Add(new TreeValue() { Key = "Id", Value = newCustomer.ShortName });
            newCustomer.Values.Add(new TreeValue() { Key = "Name", Value = newCustomer.Name });
            newCustomer.Values.Add(new TreeValue() { Key = "Address", Value = address });
            newCustomer.Values.Add(new TreeValue() { Key = "Zip code", Value = zipCode });
            newCustomer.Values.Add(new TreeValue() { Key = "City", Value = city });
            newCustomer.Values.Add(new TreeValue() { Key = "Phone", Value = phone });
            newCustomer.Values.Add(new TreeValue() { Key = "Email", Value = mail });

            return newCustomer;

        }

        /// <summary>
        /// Maps one `Narzedzia` row to a device Tree with the default device template. It stores a
        /// subset of the columns as text values, each linked back to the device through Parent.
        /// </summary>
        private Tree ReadSingleTool(DataRow tool)
        {
            // Both key columns are cast directly. A null in NAZk_1_ID or WYD_ID throws
            // InvalidCastException.
            int nazkId = (int) tool["NAZk_1_ID"];
            int wydId = (int) tool["WYD_ID"];
            // These columns are read as objects and turned to text only when stored. A null column
            // therefore becomes "" and does not throw.
            object namz = tool["NAZ_Nazwa"];
            object producent = tool["NAZ_Producent"];
            object typ = tool["NAZ_Typ"];
            object rodzaj = tool["NAZ_Rodzaj"];
            object date = tool["NAZ_RokProdukcji"];
            object protectionClass = tool["NAZ_KlasaBezpieczenstwa"];
            object cykl = tool["NAZ_Cykl"];
            object odizolowaneCzesci = tool["NAZ_CzesciOdizolowane"];
            object pradZnam = tool["NAZ_PradZnam"];
            object napZnam = tool["NAZ_NapZnam"];
            object mocZnam = tool["NAZ_MocZnam"];
            object numerSeryjny = tool["NAZ_NumerSeryjny"];
            object badania = tool["NAZ_IloscBadan"];
            object nextBadanie = tool["NAZ_DataKolejnegoBadania"];
            object aktualnaNorma = tool["NAZ_KtoraNorma"];
            object nadzorujacy = tool["NAZ_Nadzorujacy"];
            object description = tool["NAZ_Uwagi"];
            object mailDate = tool["NAZ_EmailDate"];
            object barCode = tool["NAZ_BarCode"];

            // Same precondition as for customers: a template that is IsDefault with ObjectType
            // Device must exist, or reading Id below throws.
            Template deviceTemplate =
            ZalraNiaSettings.SettingsContext.Templates.Where(
                t => t.IsDefault && t.ObjectType == ObjectType.Device).FirstOrDefault();

            // Name comes from NAZ_Nazwa and ShortName from the serial number. A device without a
            // serial number therefore gets an empty ShortName and an empty "Id" value.
            Tree newDevice = new Tree() { Type = TreeType.Device, Name = namz.ToString(), ShortName = numerSeryjny.ToString(), TemplateId = deviceTemplate.Id };
            // Each value sets Parent to the device, so the value and its owning Tree are linked
            // both ways.
            newDevice.Values.Add(new TreeValue() { Key = "Id", Value = newDevice.ShortName, Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Name", Value = newDevice.Name, Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Type", Value = typ.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Serial No.", Value = numerSeryjny.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Nominal current", Value = pradZnam.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Power", Value = mocZnam.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Voltage", Value = napZnam.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Producer", Value = producent.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Description", Value = description.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Cycle", Value = cykl.ToString(), Parent = newDevice });
            newDevice.Values.Add(new TreeValue() { Key = "Class of protection", Value = protectionClass.ToString(), Parent = newDevice });

            return newDevice;

        }

        /// <summary>
        /// Builds the customer that holds devices with WYD_ID -1. Its fields are all empty strings,
        /// and it uses the same template and value keys as ReadSingleClient.
        /// </summary>
        private Tree UnassignedClient()
        {
            string name = "";
            string city = "";
            string address = "";
            string zipCode = "";
            string phone = "";
            string mail = "";

            // Needs the same default customer template as ReadSingleClient, and throws the same
            // way when there is none.
            Template customerTemplate =
                ZalraNiaSettings.SettingsContext.Templates.Where(
                    t => t.ObjectType == ObjectType.Customer && t.IsDefault).FirstOrDefault();

            // Name and ShortName are both "", so the "Id" and "Name" values of this customer are
            // empty.
            Tree newCustomer = new Tree()
            {
                Type = TreeType.Customer,
                Name = name,
                ShortName = name,
                State = State.Normal,
                TemplateId = customerTemplate.Id,
            };

            newCustomer.Values.Add(new TreeValue() { Key = "Id", Value = newCustomer.ShortName });
            newCustomer.Values.Add(new TreeValue() { Key = "Name", Value = newCustomer.Name });
            newCustomer.Values.Add(new TreeValue() { Key = "Address", Value = address });
            newCustomer.Values.Add(new TreeValue() { Key = "Zip code", Value = zipCode });
            newCustomer.Values.Add(new TreeValue() { Key = "City", Value = city });
            newCustomer.Values.Add(new TreeValue() { Key = "Phone", Value = phone });
            newCustomer.Values.Add(new TreeValue() { Key = "Email", Value = mail });

            return newCustomer;

        }

        /// <summary>
        /// Reads the Key and Val columns of one `Settings` row as text. A null column gives "".
        /// </summary>
        private void ReadSingleSettings(DataRow settings)
        {

            string key = settings["Key"].ToString();
            string val = settings["Val"].ToString();
        }


        /// <summary>
        /// Casts POMk_1_ID and NAZ_ID directly to int, so either column being null throws.
        /// </summary>
        private void ReadSingleMeasurement(DataRow measurement)
        {
            int measurementFk = (int) measurement["POMk_1_ID"];
            int toolFk = (int) measurement["NAZ_ID"];
        }


        /// <summary>
        /// Wraps ZalraNiaSettings.CreateCustomer with its second argument fixed to false.
        /// ReadSingleStructure calls it once per customer and keeps the returned context for the
        /// ApplyChanges calls.
        /// </summary>
        public IDatabaseContext PrepareCustomerContext(Tree Customer)
        {
            return ZalraNiaSettings.CreateCustomer(Customer, false);
        }


        /// <summary>
        /// Runs a filtered query on `Narzedzia` through the given open connection and returns the
        /// rows for one WYD_ID value. Any exception is logged and turns into a null result, so a
        /// caller that reads the table must allow for null.
        /// </summary>
        private DataTable GetDevices(OleDbConnection structureConnection, string departmentId)
        {
            try
            {
                // OleDb binds parameters by position, not by name. The single parameter added
                // below fills the single placeholder in this text.
                using (var cmd = new OleDbCommand("SELECT * FROM `Narzedzia` WHERE `WYD_ID`=@departmentId;",
                    structureConnection))
                {
                    OleDbParameter param = new OleDbParameter();
                    // The key is passed as VarChar text, even though ReadSingleTool reads WYD_ID
                    // as an int.
                    param.OleDbType = OleDbType.VarChar;
                    param.ParameterName = "@departmentId";
                    param.Value = departmentId;
                    cmd.Parameters.Add(param);
                    using (var da = new OleDbDataAdapter(cmd))
                    {
                        var ds = new DataSet();
                        // Fills a new DataSet under the table name "Narzedzia" and returns that
                        // table. The adapter opens and closes the connection only if it is not
                        // already open.
                        da.Fill(ds, "Narzedzia");
                        return ds.Tables["Narzedzia"];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a Test for one `Pomiary` row. Its time comes from the date and time columns, its
        /// Evaluation starts as PASS, and its inspector is found by login or created. Any
        /// exception, for example a missing column or a failing SaveChanges, makes the method
        /// return null instead of throwing.
        /// </summary>
        private Test MadeTest(DataRow testRow, Tree parent)
        {
            try
            {
                // This is the fallback. When the date column is empty, the test is stamped with
                // the current local date and time.
                var newDate = DateTime.Now;
                if (!string.IsNullOrEmpty(testRow["POM_DataPomiaru2"].ToString()))
                {
                    // TryParse uses the current culture. When a non-empty value cannot be parsed,
                    // the out argument is set to DateTime.MinValue, and that becomes the base
                    // date.
                    var date = DateTime.TryParse(testRow["POM_DataPomiaru2"].ToString(), out newDate);
                }

                DateTime time;
                // The time is added only when the column is non-empty and parses. Otherwise the
                // date keeps whatever time of day it already had.
                if ((!string.IsNullOrEmpty(testRow["POM_CzasPomiaru2"].ToString())) &&
                    DateTime.TryParse(testRow["POM_CzasPomiaru2"].ToString(), out time))
                {
                    // Only the hour, minute and second parts are added on top of the date's own
                    // time. A date parsed at midnight plus 13:05:20 gives 13:05:20 that day, but a
                    // date already at 10:00 gives 23:05:20.
                    newDate = newDate.AddHours(time.Hour);
                    newDate = newDate.AddMinutes(time.Minute);
                    newDate = newDate.AddSeconds(time.Second);
                }

                // The shared settings context is used both to look up inspectors and, in the block
                // below, to save new ones.
                var db = ZalraNiaSettings.SettingsContext;
                string inspectorName = testRow["POM_POMIAROWIEC"].ToString();
                // Matches the text of POM_POMIAROWIEC exactly against Login.
                var inspector =
                    db.Inspectors.Where(i => i.Login == inspectorName)
                        .FirstOrDefault();
                // An unknown inspector name is added as a new tester-only inspector and saved
                // straight away, and this test is linked to it. Later tests with the same name
                // find the saved inspector.
                if (inspector == null && !string.IsNullOrEmpty(inspectorName))
                {
                    inspector = new Inspector()
                    {
                        Login = inspectorName,
                        Name = inspectorName,
                        Type = InspectorType.TesterOnlyInspector
                    };
                    db.Inspectors.Add(inspector);
                    db.SaveChanges();
                }

                // Evaluation starts as PASS so that ParseTests only has to lower it. InspectorId
                // is -1 when the name column is empty and no inspector was looked up or created.
                return new Test()
                {
                    Date = newDate,
                    Evaluation = Evaluation.PASS,
                    Parent = parent,
                    InspectorId = inspector == null ? -1 : inspector.Id
                };
            }
            catch (Exception exception)
            {
                // Returns null for every caught exception. ReadSingleStructure passes the result
                // on to ParseTests unchecked.
                return null;
            }
        }

        /// <summary>
        /// Looks up the element named by identificator directly under the AccessImporterViewModel
        /// root and returns the value of its first attribute. If there is no such element, or it
        /// has no attributes, identificator itself is returned, so "POM_MW_IEANC" with no entry
        /// shows up as "POM_MW_IEANC".
        /// </summary>
        private string GetTranslation(string identificator)
        {
            // The XPath starts with '/', so it is resolved from the document root whatever node
            // ChildNodes[0] is. identificator must be a valid XML name, or SelectSingleNode
            // throws.
            XmlNode node = _translations.ChildNodes[0].SelectSingleNode("/AccessImporterViewModel/" + identificator);

            // Only the first attribute is read, whatever its name. Reordering attributes in the
            // setting changes the label that is returned.
            if (node != null && node.Attributes.Count > 0)
                return node.Attributes[0].Value;

            return identificator;
        }

        /// <summary>
        /// Turns one `Pomiary` row into ElectricalTest entries. Most sections pair a measured
        /// column (POM_MW_*) with a limit column (POM_GW_*). A section adds a result for each
        /// non-empty column and keeps the entry only when it has at least two results. CheckResult
        /// compares the pair, and ParseEvaluation turns that text into an Evaluation. The order of
        /// the sections is the order of the returned list.
        /// </summary>
        private List<ElectricalTest> ParseTests(DataRow testRow, Test parentTest)
        {
            List<ElectricalTest> tests = new List<ElectricalTest>();

            // value and limit are shared by all sections. Each section assigns both before reading
            // them, so no value carries over from one section to the next.
            string value = string.Empty;
            string limit = string.Empty;

            ElectricalTest newTest;

            ///VisualInspection
            var visualInspection = new ElectricalTest();
            // The visual inspection entry is always added to the list, even when none of its
            // columns has data.
            visualInspection.Parent = parentTest;
            visualInspection.Type = "VisualInspection";
            // POM_WO_INNE becomes PASS for "true" and FAIL for "false", and SKIP for anything
            // else, including empty. Because the final loop fails the parent on any non-PASS
            // entry, a row with an empty POM_WO_INNE marks the whole test FAIL.
            visualInspection.Evaluation = ParseEvaluation(GetValue(testRow, "POM_WO_INNE"));

            // Six column names. Each maps to the label at the same position in the array below.
            string[] idVisualInspection = { "POM_WO_SZBZ", "POM_WO_OIEUBZ", "POM_WO_SIBZ", "POM_WO_SPWOGBZ", "POM_WO_SPWOGBZ_1", "POM_WO_SIBZ_1" };
            // These labels are stored as result keys as they stand. Their order must match
            // idVisualInspection.
            string[] wartoskiVisualIspection =
                {
                    "Stan zabezpieczeń bez zastrzeżeń",
                    "Obudowa i elementy urządzenia",
                    "Stan izolacji",
                    "Stan przyłączy, wtyków oraz gniazd",
                    "Kabel zasilający",
                    "Obudowa"
                };

            string visualFeedback = string.Empty;
            string visualFeedback2 = string.Empty;

            // Both this branch and the else branch map the same six columns in the same way. A
            // change to the visual inspection results has to be made in both.
            if (GetValue(testRow, "POM_Norma") == "N6")
            {

                foreach (string s in idVisualInspection)
                {
                    // A column that does not exist in this table reads as "" through GetValue, so
                    // older tables simply add fewer results.
                    string id = GetValue(testRow, s);
                    string instead = "";

                    switch (s)
                    {
                        case "POM_WO_SZBZ":
                            instead = wartoskiVisualIspection[0];
                            break;
                        case "POM_WO_OIEUBZ":
                            instead = wartoskiVisualIspection[1];
                            break;
                        case "POM_WO_SIBZ":
                            instead = wartoskiVisualIspection[2];
                            break;
                        case "POM_WO_SPWOGBZ":
                            instead = wartoskiVisualIspection[3];
                            break;
                        case "POM_WO_SPWOGBZ_1":
                            instead = wartoskiVisualIspection[4];
                            break;
                        case "POM_WO_SIBZ_1":
                            instead = wartoskiVisualIspection[5];
                            break;
                    }
                    // Only non-empty columns become results. The key is the label, and the value
                    // is the raw column text.
                    if (!string.IsNullOrEmpty(id))
                    {
                        visualInspection.ElectricalResults.Add(new ElectricalResult()
                        {
                            Key = instead,
                            Value = id,
                            Parent = visualInspection
                        });
                    }

                }

                // The entry is added whether or not any results were found, so every returned list
                // starts with the visual inspection entry.
                tests.Add(visualInspection);
            }
            else
            {

                foreach (string s in idVisualInspection)
                {
                    // Same lookup as in the N6 branch: a missing or null column yields "".
                    string id = GetValue(testRow, s);
                    string instead = "";

                    switch (s)
                    {
                        case "POM_WO_SZBZ":
                            instead = wartoskiVisualIspection[0];
                            break;
                        case "POM_WO_OIEUBZ":
                            instead = wartoskiVisualIspection[1];
                            break;
                        case "POM_WO_SIBZ":
                            instead = wartoskiVisualIspection[2];
                            break;
                        case "POM_WO_SPWOGBZ":
                            instead = wartoskiVisualIspection[3];
                            break;
                        case "POM_WO_SPWOGBZ_1":
                            instead = wartoskiVisualIspection[4];
                            break;
                        case "POM_WO_SIBZ_1":
                            instead = wartoskiVisualIspection[5];
                            break;
                    }


                    // Only non-empty columns become results.
                    if (!string.IsNullOrEmpty(id))
                    {
                        visualInspection.ElectricalResults.Add(new ElectricalResult()
                        {
                            Key = instead,
                            Value = id,
                            Parent = visualInspection
                        });
                    }

                }
                // Added unconditionally, as in the N6 branch.
                tests.Add(visualInspection);
            }

            ///RPE
            newTest = new ElectricalTest();
            // Protective-conductor resistance from POM_MW_RSL against POM_GW_RSL. Unlike most
            // sections, these results are added without a Parent.
            newTest.Type = "RPE";
            newTest.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_RSL");
            limit = GetValue(testRow, "POM_GW_RSL");
            if (!string.IsNullOrEmpty(value))
            {
                newTest.ElectricalResults.Add(new ElectricalResult() { Key = "RPE", Value = value });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                newTest.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit });
            }

            // Two results means both value and limit were present. If either is missing, the entry
            // is dropped and cannot affect the parent's Evaluation.
            if (newTest.ElectricalResults.Count > 1)
            {
                // CheckResult returns "True", "False" or "", and ParseEvaluation maps these to
                // PASS, FAIL or SKIP.
                newTest.Evaluation = ParseEvaluation(CheckResult(value, limit));

                tests.Add(newTest);
            }

            //RPE Delta
            newTest = new ElectricalTest();
            // A second entry with Type "RPE", taken from the RDIFFSL columns and stored with the
            // keys RPEDelta and Max Limit. Two RPE entries can therefore appear in one list.
            newTest.Type = "RPE";
            newTest.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_RDIFFSL");
            limit = GetValue(testRow, "POM_GW_RDIFFSL");
            if (!string.IsNullOrEmpty(value))
            {
                newTest.ElectricalResults.Add(new ElectricalResult() { Key = "RPEDelta", Value = value });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                newTest.ElectricalResults.Add(new ElectricalResult() { Key = "Max Limit", Value = limit });
            }

            if (newTest.ElectricalResults.Count > 1)
            {
                newTest.Evaluation = ParseEvaluation(CheckResult(value, limit));

                tests.Add(newTest);
            }

            ///RISO
            var rISO = new ElectricalTest();
            // The RISO entry takes up to five results: RISO and its limit, UISO, UISO_Min and Un.
            rISO.Type = "RISO";
            rISO.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_RISO");
            limit = GetValue(testRow, "POM_GW_RISO");
            if (!string.IsNullOrEmpty(value))
            {
                rISO.ElectricalResults.Add(new ElectricalResult() { Key = "RISO", Value = value, Parent = rISO });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                rISO.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = rISO });
                // Unlike the other sections, the Evaluation is set as soon as a limit exists. With
                // no measured value, CheckResult returns "" and the entry gets SKIP.
                rISO.Evaluation = ParseEvaluation(CheckResult(value, limit));

            }


            // These three extra columns are added independently and do not change the Evaluation
            // set above.
            value = GetValue(testRow, "POM_MW_UISO");
            if (!string.IsNullOrEmpty(value))
            {
                rISO.ElectricalResults.Add(new ElectricalResult() { Key = "UISO", Value = value, Parent = rISO });
            }
            value = GetValue(testRow, "POM_GW_UISO");
            if (!string.IsNullOrEmpty(value))
            {
                rISO.ElectricalResults.Add(new ElectricalResult() { Key = "UISO_Min", Value = value, Parent = rISO });
            }
            value = GetValue(testRow, "POM_MW_RISO_UNOM");
            if (!string.IsNullOrEmpty(value))
            {
                rISO.ElectricalResults.Add(new ElectricalResult() { Key = "Un", Value = value, Parent = rISO });
            }

            // Any two of the five results are enough to keep the entry. For example UISO plus Un
            // with no limit keeps it with its initial Evaluation, and if that is not PASS the
            // final loop fails the parent.
            if (rISO.ElectricalResults.Count > 1)
            {
                tests.Add(rISO);
            }


            ///Idelta
            var iDelta = new ElectricalTest();
            // Differential leakage current from POM_MW_IDIFF against POM_GW_IDIFF, under the keys
            // Idelta and Idelta_Max.
            iDelta.Type = "Idelta";
            iDelta.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IDIFF");
            limit = GetValue(testRow, "POM_GW_IDIFF");
            if (!string.IsNullOrEmpty(value))
            {
                iDelta.ElectricalResults.Add(new ElectricalResult() { Key = "Idelta", Value = value, Parent = iDelta });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iDelta.ElectricalResults.Add(new ElectricalResult() { Key = "Idelta_Max", Value = limit, Parent = iDelta });
            }

            if (iDelta.ElectricalResults.Count > 1)
            {
                iDelta.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iDelta);
            }

            ///U AC
            var u1 = new ElectricalTest();
            // First of three voltage entries. The two AC ones use the UAC1 and UAC2 columns, and
            // the DC one uses VDC. All three share Type "U".
            u1.Type = "U";
            u1.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_UAC1");
            limit = GetValue(testRow, "POM_GW_UAC1");
            if (!string.IsNullOrEmpty(value))
            {
                u1.ElectricalResults.Add(new ElectricalResult() { Key = "U", Value = value, Parent = u1 });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                u1.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = u1 });
            }


            if (u1.ElectricalResults.Count > 1)
            {
                // The Type label is added only after the count check, so it never decides whether
                // the entry is kept. Its text comes from the translation key U_TYPE_AC.
                u1.ElectricalResults.Add(new ElectricalResult() { Key = "Type", Value = GetTranslation("U_TYPE_AC"), Parent = u1 });
                u1.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(u1);
            }
            var u2 = new ElectricalTest();
            // Second AC voltage entry, from the UAC2 columns, labelled like the first.
            u2.Type = "U";
            u2.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_UAC2");
            limit = GetValue(testRow, "POM_GW_UAC2");
            if (!string.IsNullOrEmpty(value))
            {
                u2.ElectricalResults.Add(new ElectricalResult() { Key = "U", Value = value, Parent = u2 });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                u2.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = u2 });
            }

            if (u2.ElectricalResults.Count > 1)
            {
                u2.ElectricalResults.Add(new ElectricalResult() { Key = "Type", Value = GetTranslation("U_TYPE_AC"), Parent = u2 });
                u2.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(u2);
            }

            ///U DC
            var u3 = new ElectricalTest();
            // DC voltage entry from the VDC columns. It is labelled through the U_TYPE_DC key.
            u3.Type = "U";
            u3.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_VDC");
            limit = GetValue(testRow, "POM_GW_VDC");
            if (!string.IsNullOrEmpty(value))
            {
                u3.ElectricalResults.Add(new ElectricalResult() { Key = "U", Value = value, Parent = u3 });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                u3.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = u3 });
            }

            if (u3.ElectricalResults.Count > 1)
            {
                u3.ElectricalResults.Add(new ElectricalResult() { Key = "Type", Value = GetTranslation("U_TYPE_DC"), Parent = u3 });
                u3.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(u3);
            }
            ///IPE
            ElectricalTest IPE = null;
            // Three protective-current entries, for the suffixes 1 to 3. The mode id is the value
            // column name, so the Mode label is that column's translation. A null result means
            // fewer than two results were found, and nothing is added.
            IPE = CreateIPEMeasurement(testRow, "POM_MW_IPESPAWARKI1", "POM_GW_IPESPAWARKI1", "POM_MW_IPESPAWARKI1");
            if (IPE != null)
            {
                // CreateIPEMeasurement leaves Parent unset, so it is set here before the entry is
                // added.
                IPE.Parent = parentTest;
                tests.Add(IPE);
            }

            IPE = CreateIPEMeasurement(testRow, "POM_MW_IPESPAWARKI2", "POM_GW_IPESPAWARKI2", "POM_MW_IPESPAWARKI2");
            if (IPE != null)
            {
                IPE.Parent = parentTest;
                tests.Add(IPE);
            }
            IPE = CreateIPEMeasurement(testRow, "POM_MW_IPESPAWARKI3", "POM_GW_IPESPAWARKI3", "POM_MW_IPESPAWARKI3");
            if (IPE != null)
            {
                IPE.Parent = parentTest;
                tests.Add(IPE);
            }

            ///IPA
            var iPA = new ElectricalTest();
            iPA.Parent = parentTest;
            // IPA entry from the IPANC columns, with the keys IPA and IPA_Max.
            iPA.Type = "IPA";
            value = GetValue(testRow, "POM_MW_IPANC");
            limit = GetValue(testRow, "POM_GW_IPANC");
            if (!string.IsNullOrEmpty(value))
            {
                iPA.ElectricalResults.Add(new ElectricalResult() { Key = "IPA", Value = value, Parent = iPA });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPA.ElectricalResults.Add(new ElectricalResult() { Key = "IPA_Max", Value = limit, Parent = iPA });
            }

            if (iPA.ElectricalResults.Count > 1)
            {
                iPA.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPA);
            }


            ///IPE
            var iPE = new ElectricalTest();
            // Another IPE entry, from the IEANC columns. It repeats the CreateIPEMeasurement logic
            // inline, with its Mode label taken from "POM_MW_IEANC".
            iPE.Type = "IPE";
            iPE.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IEANC");
            limit = GetValue(testRow, "POM_GW_IEANC");
            if (!string.IsNullOrEmpty(value))
            {
                iPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Parent = iPE,
                    Key = "IPE",
                    Value = value
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Parent = iPE,
                    Key = "IPE_Max",
                    Value = limit
                });
            }

            if (iPE.ElectricalResults.Count > 1)
            {
                iPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Parent = iPE,
                    Key = "Mode",
                    Value = GetTranslation("POM_MW_IEANC"),
                });
                iPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPE);
            }

            ///ILC
            var ILC = new ElectricalTest();
            // First of three ILC entries, from IEASFC, then IGNC, then IGSFC. All three use the
            // keys ILC and ILC_Max and have no Mode result, so they differ only in their position
            // in the list.
            ILC.Type = "ILC";
            ILC.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IEASFC");
            limit = GetValue(testRow, "POM_GW_IEASFC");
            if (!string.IsNullOrEmpty(value))
            {
                ILC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = ILC, Key = "ILC" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                ILC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = ILC, Key = "ILC_Max" });
            }
            if (ILC.ElectricalResults.Count > 1)
            {
                ILC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(ILC);
            }
            /// ILC


            var ILCt = new ElectricalTest();
            // Second ILC entry, from the IGNC columns.
            ILCt.Type = "ILC";
            ILCt.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IGNC");
            limit = GetValue(testRow, "POM_GW_IGNC");
            if (!string.IsNullOrEmpty(value))
            {
                ILCt.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = ILCt, Key = "ILC" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                ILCt.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = ILCt, Key = "ILC_Max" });
            }
            if (ILCt.ElectricalResults.Count > 1)
            {
                ILCt.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(ILCt);
            }
            ///ILC
            var ilcc = new ElectricalTest();
            // Third ILC entry, from the IGSFC columns.
            ilcc.Parent = parentTest;
            ilcc.Type = "ILC";
            value = GetValue(testRow, "POM_MW_IGSFC");
            limit = GetValue(testRow, "POM_GW_IGSFC");
            if (!string.IsNullOrEmpty(value))
            {
                ilcc.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = ilcc, Key = "ILC" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                ilcc.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = ilcc, Key = "ILC_Max" });
            }
            if (ilcc.ElectricalResults.Count > 1)
            {
                ilcc.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(ilcc);
            }

            ///IPL
            var iPL = new ElectricalTest();
            // First of eight IPL entries, in this order: IPAACNC, IPAACSFC, IPADCNC, IPADCSFC,
            // IPHACNC, IPHACSFC, IPHDCNC and IPHDCSFC. Each adds a Mode result translated from its
            // own value column name once both value and limit are present.
            iPL.Parent = parentTest;
            iPL.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPAACNC");
            limit = GetValue(testRow, "POM_GW_IPAACNC");
            if (!string.IsNullOrEmpty(value))
            {
                iPL.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPL, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPL.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPL, Key = "IPL_Max" });
            }

            if (iPL.ElectricalResults.Count > 1)
            {
                iPL.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPAACNC"),
                    Parent = iPL,
                    Key = "Mode"
                });
                iPL.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPL);
            }

            // IPL entry from the IPAACSFC columns.
            var iPLa = new ElectricalTest();
            iPLa.Type = "IPL";
            iPLa.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IPAACSFC");
            limit = GetValue(testRow, "POM_GW_IPAACSFC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLa.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLa, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLa.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLa, Key = "IPL_Max" });
            }

            if (iPLa.ElectricalResults.Count > 1)
            {
                iPLa.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPAACSFC"),
                    Parent = iPLa,
                    Key = "Mode"
                });
                iPLa.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLa);
            }

            // IPL entry from the IPADCNC columns.
            var iPLz = new ElectricalTest();
            iPLz.Type = "IPL";
            iPLz.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IPADCNC");
            limit = GetValue(testRow, "POM_GW_IPADCNC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLz.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLz, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLz.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLz, Key = "IPL_Max" });
            }

            if (iPLz.ElectricalResults.Count > 1)
            {
                iPLz.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPADCNC"),
                    Parent = iPLz,
                    Key = "Mode"
                });
                iPLz.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLz);
            }

            // IPL entry from the IPADCSFC columns.
            var iPLzna = new ElectricalTest();
            iPLzna.Type = "IPL";
            iPLzna.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IPADCSFC");
            limit = GetValue(testRow, "POM_GW_IPADCSFC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLzna.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLzna, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLzna.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLzna, Key = "IPL_Max" });
            }

            if (iPLzna.ElectricalResults.Count > 1)
            {
                iPLzna.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPADCSFC"),
                    Parent = iPLzna,
                    Key = "Mode"
                });
                iPLzna.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLzna);
            }

            // IPL entry from the IPHACNC columns.
            var iPLza = new ElectricalTest();
            iPLza.Parent = parentTest;
            iPLza.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHACNC");
            limit = GetValue(testRow, "POM_GW_IPHACNC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLza.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLza, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLza.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLza, Key = "IPL_Max" });
            }

            if (iPLza.ElectricalResults.Count > 1)
            {
                iPLza.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPHACNC"),
                    Parent = iPLza,
                    Key = "Mode"
                });
                iPLza.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLza);
            }

            // IPL entry from the IPHACSFC columns.
            var iPLzan = new ElectricalTest();
            iPLzan.Parent = parentTest;
            iPLzan.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHACSFC");
            limit = GetValue(testRow, "POM_GW_IPHACSFC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLzan.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLzan, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLzan.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLzan, Key = "IPL_Max" });
            }

            if (iPLzan.ElectricalResults.Count > 1)
            {
                iPLzan.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPHACSFC"),
                    Parent = iPLzan,
                    Key = "Mode"
                });
                iPLzan.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLzan);
            }

            // IPL entry from the IPHDCNC columns.
            var iPLzana = new ElectricalTest();
            iPLzana.Parent = parentTest;
            iPLzana.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHDCNC");
            limit = GetValue(testRow, "POM_GW_IPHDCNC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLzana.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLzana, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLzana.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLzana, Key = "IPL_Max" });
            }

            if (iPLzana.ElectricalResults.Count > 1)
            {
                iPLzana.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPHDCNC"),
                    Parent = iPLzana,
                    Key = "Mode"
                });
                iPLzana.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLzana);
            }

            // IPL entry from the IPHDCSFC columns.
            var iPLzanact = new ElectricalTest();
            iPLzanact.Parent = parentTest;
            iPLzanact.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHDCSFC");
            limit = GetValue(testRow, "POM_GW_IPHDCSFC");
            if (!string.IsNullOrEmpty(value))
            {
                iPLzanact.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = iPLzanact, Key = "IPL" });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPLzanact.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = iPLzanact, Key = "IPL_Max" });
            }

            if (iPLzanact.ElectricalResults.Count > 1)
            {
                iPLzanact.ElectricalResults.Add(new ElectricalResult()
                {
                    Value = GetTranslation("POM_MW_IPHDCSFC"),
                    Parent = iPLzanact,
                    Key = "Mode"
                });
                iPLzanact.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iPLzanact);
            }

            ///RSPE
            var RSPE = new ElectricalTest();
            // RSPE is filled from the RISO500 columns, with the limit stored as RSPE_Min.
            // CheckResult takes the comparison direction from the sign written in the limit text,
            // not from the key name.
            RSPE.Parent = parentTest;
            RSPE.Type = "RSPE";
            value = GetValue(testRow, "POM_MW_RISO500");
            limit = GetValue(testRow, "POM_GW_RISO500");
            if (!string.IsNullOrEmpty(value))
            {
                RSPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "RSPE",
                    Parent = RSPE,
                    Value = value
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                RSPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "RSPE_Min",
                    Parent = RSPE,
                    Value = limit
                });
            }

            if (RSPE.ElectricalResults.Count > 1)
            {
                RSPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(RSPE);
            }



            ///RLNS
            var RLNS = new ElectricalTest();
            // RLNS is filled from the RISO1000 columns, with the limit stored as RLNS_Min.
            RLNS.Parent = parentTest;
            RLNS.Type = "RLNS";
            value = GetValue(testRow, "POM_MW_RISO1000");
            limit = GetValue(testRow, "POM_GW_RISO1000");
            if (!string.IsNullOrEmpty(value))
            {
                RLNS.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "RLNS",
                    Parent = RLNS,
                    Value = value
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                RLNS.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "RLNS_Min",
                    Parent = RLNS,
                    Value = limit
                });
            }

            if (RLNS.ElectricalResults.Count > 1)
            {
                RLNS.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(RLNS);
            }



            ///IT
            var iT = new ElectricalTest();
            // IT entry from POM_MW_IT against POM_GW_IT.
            iT.Parent = parentTest;
            iT.Type = "IT";
            value = GetValue(testRow, "POM_MW_IT");
            limit = GetValue(testRow, "POM_GW_IT");
            if (!string.IsNullOrEmpty(value))
            {
                iT.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "IT",
                    Parent = iT,
                    Value = value
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iT.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "IT_Max",
                    Parent = iT,
                    Value = limit
                });
            }

            if (iT.ElectricalResults.Count > 1)
            {
                iT.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(iT);
            }

            ///ISUB
            var ISUB = new ElectricalTest();
            // ISUB is filled from the EGA columns, with the limit stored as ISUB_Max.
            ISUB.Type = "ISUB";
            ISUB.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_EGA");
            limit = GetValue(testRow, "POM_GW_EGA");
            if (!string.IsNullOrEmpty(value))
            {
                ISUB.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "ISUB",
                    Parent = ISUB,
                    Value = value,
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                ISUB.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "ISUB_Max",
                    Parent = ISUB,
                    Value = limit,
                });
            }
            if (ISUB.ElectricalResults.Count > 1)
            {
                ISUB.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(ISUB);
            }


            ///HvTest
            var testHv = new ElectricalTest();
            // HvTest is filled from the TWN columns, under the keys U and U_Min.
            testHv.Parent = parentTest;
            testHv.Type = "HvTest";
            value = GetValue(testRow, "POM_MW_TWN");
            limit = GetValue(testRow, "POM_GW_TWN");
            if (!string.IsNullOrEmpty(value))
            {
                testHv.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "U",
                    Parent = testHv,
                    Value = value,
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                testHv.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "U_Min",
                    Parent = testHv,
                    Value = limit,
                });
            }

            if (testHv.ElectricalResults.Count > 1)
            {
                testHv.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(testHv);
            }


            ///Power
            var power = new ElectricalTest();
            // Power collects up to six measured values (P, PF, I, W, Time and S) with no limits at
            // all.
            power.Type = "Power";
            power.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_PMAX");
            if (!string.IsNullOrEmpty(value))
            {
                power.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "P",
                    Parent = power,
                    Value = value,
                });
            }
            value = GetValue(testRow, "POM_MW_PF");
            if (!string.IsNullOrEmpty(value))
            {
                power.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "PF",
                    Parent = power,
                    Value = value,
                });
            }
            value = GetValue(testRow, "POM_MW_IMAX");
            if (!string.IsNullOrEmpty(value))
            {
                power.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "I",
                    Parent = power,
                    Value = value,
                });
            }
            value = GetValue(testRow, "POM_MW_ZE");
            if (!string.IsNullOrEmpty(value))
            {
                power.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "W",
                    Parent = power,
                    Value = value,
                });
            }
            value = GetValue(testRow, "POM_MW_T");
            if (!string.IsNullOrEmpty(value))
            {
                power.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "Time",
                    Parent = power,
                    Value = value,
                });
            }
            value = GetValue(testRow, "POM_MW_VA");
            if (!string.IsNullOrEmpty(value))
            {
                power.ElectricalResults.Add(new ElectricalResult()
                {
                    Key = "S",
                    Parent = power,
                    Value = value,
                });
            }

            // Kept when at least two of the six values exist. Its Evaluation is fixed to Other,
            // and the final loop leaves Power out of the pass/fail rule.
            if (power.ElectricalResults.Count > 1)
            {
                power.Evaluation = Evaluation.Other;
                tests.Add(power);
            }



            // Copies the parent Test's date to every entry. Any entry other than Power whose
            // Evaluation is not PASS sets the parent to FAIL, and nothing here sets it back. For
            // example, one RISO entry judged FAIL, or a visual inspection judged SKIP, fails the
            // whole test.
            foreach (var test in tests)
            {
                test.Date = parentTest.Date;
                if (test.Evaluation != Evaluation.PASS && test.Type != "Power")
                {
                    parentTest.Evaluation = Evaluation.FAIL;
                }



            }


            return tests;

        }

        /// <summary>
        /// Returns the column as text. A missing column makes the indexer throw and is caught here,
        /// and a null column prints as "". Callers therefore cannot tell an absent column from an
        /// empty one.
        /// </summary>
        private string GetValue(DataRow row, string columnName)
        {
            try
            {
                return row[columnName].ToString();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Maps text to an Evaluation through Boolean.TryParse, which ignores letter case. "True"
        /// gives PASS and "false" gives FAIL, while "", "1" or any other text gives SKIP.
        /// </summary>
        private Evaluation ParseEvaluation(string data)
        {
            Evaluation eval = Evaluation.SKIP;
            bool result = false;
            string value = data;
            if (string.IsNullOrEmpty(value))
            {
                eval = Evaluation.SKIP;
            }
            else if (Boolean.TryParse(value, out result))
            {
                if (result)
                {
                    eval = Evaluation.PASS;
                }
                else
                {
                    eval = Evaluation.FAIL;
                }
            }
            else
            {
                eval = Evaluation.SKIP;
            }

            return eval;

        }
        /// <summary>
        /// Judges a measured value against a limit written as text with a sign, a number, an
        /// optional metric prefix and a unit. It returns "True" or "False", or "" when either input
        /// is null or empty. Example: result "2,5 MΩ" and limit "&gt;1MΩ". The sign is '&gt;' and
        /// both units are Ω, leaving "2.5 M" and "1M". The prefixes scale these to 2500000 and
        /// 1000000, and since 2500000 &gt; 1000000 the answer is "True".
        /// </summary>
        private string CheckResult(string result, string limit)
        {
            if (result == null || limit == null)
            {
                return "";
            }
            if (result.Length == 0 || limit.Length == 0)
            {
                return "";
            }

            string sign = null;

            // Turns decimal commas into dots on both sides, so "0,3" and "0.3" parse the same way
            // below.
            result = result.Replace(',', '.');
            limit = limit.Replace(',', '.');

            // Removes signs from the measured value, so a reading shown as "<0.1Ω" is judged as
            // 0.1Ω.
            result = result.Replace("+", null);
            result = result.Replace(">", null);
            result = result.Replace("<", null);
            result = result.TrimEnd();
            limit = limit.TrimEnd();

            limit = limit.Replace("+", null);


            // The comparison direction comes only from the limit. When a limit contains both
            // signs, '>' wins because it is checked second.
            if (limit.IndexOf('<') >= 0)
            {
                sign = "<";
            }
            if (limit.IndexOf('>') >= 0)
            {
                sign = ">";
            }

            // A limit with no sign cannot be judged, so it counts as a pass.
            if (sign == null)
            {
                return true.ToString();
            }

            limit = limit.Replace(sign, null);

            // Both last characters are taken after the signs are removed and trailing spaces
            // trimmed. The limit's last character must be a unit that HasUnit accepts.
            char unitL = limit[limit.Length - 1];
            char unitG = result[result.Length - 1];

            // The limit needs a unit and the measured value must end with the same one. For
            // example, a limit ">1" or a value "5mA" against "<10mV" both give "False" before any
            // number is compared.
            if (HasUnit(unitL))
            {
                if (unitL != unitG)
                {
                    return false.ToString();
                }

                // Removes every occurrence of the unit character, not only the last one.
                result = result.Replace(unitG.ToString(), null);
                limit = limit.Replace(unitL.ToString(), null);
            }
            else
            {
                return false.ToString();
            }

            // A trailing prefix scales the measured number: n gives 1e-9, μ or u gives 1e-6, m
            // gives 1e-3, k or K gives 1e3, M gives 1e6, and G gives 1e9.
            string mulString = result[result.Length - 1].ToString();
            double multiplierResult;
            switch (mulString)
            {
                case "n":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, -9);
                    break;
                case "μ":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, -6);
                    break;
                case "u":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, -6);
                    break;
                case "m":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, -3);
                    break;
                case "k":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, 3);
                    break;
                case "K":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, 3);
                    break;
                case "M":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, 6);
                    break;
                case "G":
                    result = result.Replace(mulString, null);
                    multiplierResult = Math.Pow(10, 9);
                    break;
                default:
                    // No prefix: the last character, normally a digit, stays in place and the
                    // factor is 1.
                    mulString = null;
                    multiplierResult = Math.Pow(10, 0);
                    break;
            }
            // The limit's prefix is read the same way, independently of the measured value's, so
            // "500kΩ" can be compared with "1MΩ".
            string mulLimit = limit[limit.Length - 1].ToString();
            double multiplierLimit;
            switch (mulLimit)
            {
                case "n":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, -9);
                    break;
                case "μ":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, -6);
                    break;
                case "u":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, -6);
                    break;
                case "m":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, -3);
                    break;
                case "k":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, 3);
                    break;
                case "K":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, 3);
                    break;
                case "M":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, 6);
                    break;
                case "G":
                    limit = limit.Replace(mulLimit, null);
                    multiplierLimit = Math.Pow(10, 9);
                    break;
                default:
                    // No prefix on the limit: the factor is 1.
                    mulLimit = null;
                    multiplierLimit = Math.Pow(10, 0);
                    break;
            }


            double dResult;
            // A fresh NumberFormatInfo with '.' as the decimal separator makes parsing independent
            // of the current culture. Commas were already turned into dots above.
            var dec = new NumberFormatInfo();
            dec.NumberDecimalSeparator = ".";

            // NumberStyles.Float allows surrounding spaces, an exponent and a leading sign. Text
            // that still fails to parse counts as a failed check.
            if (!double.TryParse(result, NumberStyles.Float, dec, out dResult))
            {
                return false.ToString();
            }

            double dLimit;
            if (!double.TryParse(limit, NumberStyles.Float, dec, out dLimit))
            {
                return false.ToString();
            }

            // Both numbers are brought to base units before comparing. For example "500kΩ" against
            // ">1MΩ" compares 500000 with 1000000 and gives "False".
            dResult = dResult * multiplierResult;
            dLimit = dLimit * multiplierLimit;

            // Both comparisons are strict, so a value equal to its limit fails with either sign.
            if (sign == ">")
            {
                if (dResult > dLimit)
                    return true.ToString();
            }
            else
            {
                if (dResult < dLimit)
                    return true.ToString();
            }

            return false.ToString();

        }

        /// <summary>
        /// Accepts only A, V, S, s and the two Ohm characters, the Ohm sign U+2126 and the Greek
        /// capital omega U+03A9. The check is case-sensitive, so 'a' or 'v' are not units.
        /// </summary>
        private bool HasUnit(char unitG)
        {
            switch (unitG)
            {
                case 'A':
                    return true;
                case 'V':
                    return true;
                case '\u2126':
                    return true;
                case '\u03A9':
                    return true;
                case 'S':
                    return true;
                case 's':
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Builds an IPE entry from one value column and one limit column, with the same keys as
        /// the inline IPE section. A Mode result is added, translated from modeID, once both are
        /// present. It returns null when fewer than two results exist, and it leaves Parent unset
        /// for the caller to fill.
        /// </summary>
        private ElectricalTest CreateIPEMeasurement(DataRow testRow, string valueID, string limitID, string modeID)
        {
            var iPE = new ElectricalTest();
            iPE.Type = "IPE";
            string value = GetValue(testRow, valueID);
            string limit = GetValue(testRow, limitID);
            if (!string.IsNullOrEmpty(value))
            {
                iPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Parent = iPE,
                    Key = "IPE",
                    Value = value
                });
            }
            if (!string.IsNullOrEmpty(limit))
            {
                iPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Parent = iPE,
                    Key = "IPE_Max",
                    Value = limit
                });
            }

            if (iPE.ElectricalResults.Count > 1)
            {
                iPE.ElectricalResults.Add(new ElectricalResult()
                {
                    Parent = iPE,
                    Key = "Mode",
                    Value = GetTranslation(modeID)
                });
                // The Evaluation is computed from the same value and limit text that was stored in
                // the results.
                iPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                return iPE;
            }



            return null;
        }


        /// <summary>
        /// Runs a filtered query on `Pomiary` for one NAZ_ID through the given open connection, the
        /// same way GetDevices does. Any exception is logged and turns into a null result.
        /// </summary>
        private DataTable GetTests(OleDbConnection testsConnection, string deviceId)
        {
            try
            {
                using (var cmd = new OleDbCommand("SELECT * FROM `Pomiary` WHERE `NAZ_ID`=@deviceId;",
                    testsConnection))
                {
                    OleDbParameter param = new OleDbParameter();
                    // The device key is bound as VarChar text. OleDb fills the one placeholder by
                    // position.
                    param.OleDbType = OleDbType.VarChar;
                    param.ParameterName = "@deviceId";
                    param.Value = deviceId;
                    cmd.Parameters.Add(param);
                    using (var da = new OleDbDataAdapter(cmd))
                    {
                        var ds = new DataSet();
                        // Returns the filled table named "Pomiary" from a new DataSet that is used
                        // only for this call.
                        da.Fill(ds, "Pomiary");
                        return ds.Tables["Pomiary"];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }


    }
}
