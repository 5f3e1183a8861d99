/*
 * Reads two legacy Access files through the Jet OLE DB provider and rebuilds their contents as
 * customer and device trees, with tests and electrical sub-test results, in the current model.
 * Import drives everything. It loads the Wydzialy table from the structure file and appends one
 * synthetic "DefaultCustomer" row. For each row it builds a customer tree, fetches that
 * department's Narzedzia rows as devices, and then fetches each device's rows from Pomiary in the
 * second file. Each Pomiary row becomes a Test through CreateTest, and ParseTests splits its
 * columns into ElectricalTest entries. Each entry's verdict comes from a CheckResult string
 * comparison of the measured value against its limit, mapped by ParseEvaluation. The instance
 * keeps the two file paths and the translation XML, all set in the constructor, and GetTranslation
 * reads that XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using System.IO;
using System.Xml;
using System.Globalization;

namespace ZalraNia.Model.DatabaseEngine {
    /// <summary>
    /// MdbImporter is used to connect database put together with pre TelbetorPAT 3.2 version.
    /// This class is supposed to read data from Microsoft Access database and transferred it
    /// to the correct tree structure in current TelbetorPAT up-to-date database.
    /// </summary>
    public class MdbImporter {
        #region Fields

        /// <summary>
        /// Full path of the file holding the Wydzialy and Narzedzia tables; set once in the
        /// constructor and read by IsDatabasePathCorrect and Import.
        /// </summary>
        private string _structureDatabasePath;

        /// <summary>
        /// Full path of the file holding the Pomiary table; it is the second of the two files
        /// Import opens a connection to.
        /// </summary>
        private string _testsDatabasePath;

        private long _lastID = -1;

        /// <summary>
        /// Translation XML parsed once from application settings; GetTranslation looks up norm
        /// names, voltage type labels and measurement mode labels in it.
        /// </summary>
        private System.Xml.XmlDocument _translations;

        #endregion

        #region Methods

        /// <summary>
        /// Both paths are fixed file names under a "1" subfolder of the given folder, e.g.
        /// "C:\Data" gives "C:\Data\1\Struktura.mdb" and "C:\Data\1\N00.mdb". Nothing here checks
        /// that the files exist; IsDatabasePathCorrect does that and should be called before
        /// Import.
        /// </summary>
        public MdbImporter(string pathToDatabase) {
            this._structureDatabasePath = pathToDatabase + "\\1\\Struktura.mdb";
            this._testsDatabasePath = pathToDatabase + "\\1\\N00.mdb";

            _translations = new XmlDocument();
            // LoadXml parses the settings string during construction, so malformed XML throws
            // XmlException from the constructor rather than later during Import.
            _translations.LoadXml(Properties.Settings.Default.MdbImporter);
        }

        public Boolean IsDatabasePathCorrect() {
            // Both files must exist, because Import opens one connection to each and needs both
            // for every department.
            if (File.Exists(_structureDatabasePath) && File.Exists(_testsDatabasePath)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prepares customer's context
        /// </summary>
        /// <param name="Customer"> Customer which context need to be evaluated</param>
        /// <returns> Customer ready to be initalized db</returns>
        public IDatabaseContext PrepareCustomerContext(Tree Customer) {
            // Import asks for a context for every customer tree it builds, including the synthetic
            // default one, and calls ApplyChanges on the returned context after each device and
            // each test it attaches to that tree.
            return SettingsProvider.ZalraNiaSettings.CreateCustomer(Customer, false);
        }

        /// <summary>
        /// Imports old database into new one
        /// </summary>
        /// <returns>success of failure value as bool type</returns>
        public Boolean Import() {
            // Any exception in the import is logged and turned into a false return. This includes
            // a missing default template, a failed query, or a missing department or device
            // column. This method does nothing to reverse ApplyChanges or SaveChanges calls made
            // before the failure.
            try {
                DataTable departmentsTable = null;
                String sql = "SELECT * FROM `Wydzialy`;";

                // The Jet 4.0 OLE DB provider reads the .mdb format; it is a 32-bit provider, so
                // the process must run as 32-bit for Open to succeed.
                String structureConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + this._structureDatabasePath;
                String testConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + this._testsDatabasePath;

                // Both connections stay open for the whole nested loop: GetDevices queries the
                // structure file once per department and GetTests queries the second file once per
                // device.
                using (OleDbConnection structureConnection = new OleDbConnection(structureConnectionString)) {
                    using (OleDbConnection testConnection = new OleDbConnection(testConnectionString)) {
                        structureConnection.Open();
                        testConnection.Open();

                        //Reading departments from database
                        using (OleDbCommand command = new OleDbCommand(sql, structureConnection)) {
                            using (OleDbDataAdapter sqlDataAdapter = new OleDbDataAdapter(command)) {
                                DataSet dataSet = new DataSet();
                                // Fill loads the whole Wydzialy table into memory, so the loop
                                // below works on a detached DataTable and holds no reader open on
                                // the structure connection.
                                sqlDataAdapter.Fill(dataSet, "Wydzialy");

                                // Later device queries still work after this Close, because a data
                                // adapter's Fill opens a closed connection itself and returns it
                                // to the closed state when done, which is what happens inside
                                // GetDevices.
                                structureConnection.Close();
                                departmentsTable = dataSet.Tables["Wydzialy"];
                            }
                        }

                        //Creating default customer
                        DataRow newRow = departmentsTable.NewRow();
                        // The appended row exists only in the DataTable, with id "-1" and name
                        // "DefaultCustomer", and its address, phone and email columns stay DBNull.
                        // GetDevices is then asked for Narzedzia rows whose WYD_ID equals "-1",
                        // which land under this customer.
                        newRow["WYDk_1_ID"] = "-1";
                        newRow["WYD_Nazwa"] = "DefaultCustomer";
                        // The row is added before the foreach starts; adding to the Rows
                        // collection while it is being enumerated would throw
                        // InvalidOperationException. No update command is run, so the row is never
                        // written back to the Access file.
                        departmentsTable.Rows.Add(newRow);


                        //And finaly performing import
                        foreach (DataRow departmentRow in departmentsTable.Rows) {
                            //Creating Customer
                            Tree Customer = CreateCustomer(departmentRow);
                            // The tree is built by CreateCustomer before its context is requested.
                            // GetDevices and GetTests return null after logging a query error, and
                            // reading Rows from that null throws, which ends the whole import
                            // through the outer catch.
                            IDatabaseContext customerContext = PrepareCustomerContext(Customer);
                            //Working on device of current department
                            foreach (DataRow deviceRow in GetDevices(structureConnection, departmentRow["WYDk_1_ID"].ToString()).Rows) {
                                //Creating Device
                                Tree Device = CreateDeviceNode(deviceRow);
                                // The device is attached to the customer tree before ApplyChanges,
                                // so each call sees the tree grown by exactly one device; the same
                                // pattern repeats below for every test of that device.
                                Customer.Childs.Add(Device);
                                customerContext.ApplyChanges();
                                //Working on tests of current device
                                foreach (DataRow testRow in GetTests(testConnection, deviceRow["NAZk_1_ID"].ToString()).Rows) {
                                    //Creating Test
                                    Test deviceTest = CreateTest(testRow, Device);
                                    //Parsing sub tests
                                    ParseTests(testRow, deviceTest);

                                    // The test is attached only after ParseTests has created its
                                    // sub-tests and possibly lowered its Evaluation to FAIL, so
                                    // ApplyChanges sees the final verdict for that row.
                                    Device.Tests.Add(deviceTest);
                                    customerContext.ApplyChanges();
                                }
                            }
                        }

                        //Closing all opened connections to database
                        structureConnection.Close();
                        testConnection.Close();
                    }
                }

                // True means every department, device and test row was processed without an
                // exception; it says nothing about whether individual tests passed.
                return true;
            } catch (Exception ex) {
                // The error is logged and swallowed; callers learn of a failure only through the
                // false return value.
                Logger.LogError(ex);
                return false;
            }
        }

        private long GenerateTreeID() {
            return ++this._lastID;
        }

        /// <summary>
        /// Builds an unsaved customer node from one Wydzialy row. The default Customer template is
        /// picked from settings with FirstOrDefault; if none is flagged default, the template is
        /// null, reading its Id throws, and Import returns false. Name and ShortName both come from
        /// WYD_Nazwa, so the "Id" and "Name" values added below are equal.
        /// </summary>
        private Tree CreateCustomer(DataRow departmentRow) {
            //Get department template
            Template template = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Where(t => t.ObjectType == ObjectType.Customer && t.IsDefault).FirstOrDefault();

            //Creating node
            Tree result = new Tree() {
                Type = TreeType.Customer,
                Name = departmentRow["WYD_Nazwa"].ToString(),
                ShortName = departmentRow["WYD_Nazwa"].ToString(),
                State = State.Normal,
                TemplateId = template.Id
            };
            //Setting up values
            result.Values.Add(new TreeValue() { Key = "Id", Value = result.ShortName });
            result.Values.Add(new TreeValue() { Key = "Name", Value = result.Name });
            // These five fields use "as String", so a DBNull cell gives a null Value rather than
            // the empty string ToString would give; the synthetic default customer row therefore
            // gets null for address, zip code, city, phone and email.
            result.Values.Add(new TreeValue() { Key = "Address", Value = departmentRow["WYD_Ulica"] as String });
            result.Values.Add(new TreeValue() { Key = "Zip code", Value = departmentRow["WYD_Kod"] as String });
            result.Values.Add(new TreeValue() { Key = "City", Value = departmentRow["WYD_Miasto"] as String });
            result.Values.Add(new TreeValue() { Key = "Phone", Value = departmentRow["WYD_Telefon"] as String });
            result.Values.Add(new TreeValue() { Key = "Email", Value = departmentRow["WYD_Email"] as String });
            return result;
        }

        /// <summary>
        /// Builds a device node from one Narzedzia row, using the same default-template lookup as
        /// CreateCustomer, so a missing default Device template also aborts Import. The serial
        /// number serves both as ShortName and as the "Id" value. Every value goes through
        /// ToString, so a DBNull cell becomes an empty string, e.g. a device with no NAZ_Producent
        /// gets Producer "".
        /// </summary>
        private Tree CreateDeviceNode(DataRow deviceRow) {
            //Get device template
            Template template = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Where(t => t.IsDefault && t.ObjectType == ObjectType.Device).FirstOrDefault();
            //Creating node
            Tree result = new Tree() {
                Type = TreeType.Device,
                Name = deviceRow["NAZ_Nazwa"].ToString(),
                ShortName = deviceRow["NAZ_NumerSeryjny"].ToString(),
                TemplateId = template.Id
            };
            //Evaluating and adding device values
            result.Values.Add(new TreeValue() { Key = "Id", Value = result.ShortName, Parent = result });
            result.Values.Add(new TreeValue() { Key = "Name", Value = result.Name, Parent = result });
            // Each TreeValue here gets Parent set to the node it belongs to, and rated current,
            // power, voltage and cycle are stored as text without parsing or unit conversion.
            result.Values.Add(new TreeValue() { Key = "Type", Value = deviceRow["NAZ_Typ"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Serial No.", Value = deviceRow["NAZ_NumerSeryjny"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Nominal current", Value = deviceRow["NAZ_PradZnam"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Power", Value = deviceRow["NAZ_MocZnam"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Voltage", Value = deviceRow["NAZ_NapZnam"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Producer", Value = deviceRow["NAZ_Producent"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Description", Value = deviceRow["NAZ_Uwagi"].ToString(), Parent = result });
            result.Values.Add(new TreeValue() { Key = "Cycle", Value = deviceRow["NAZ_Cykl"].ToString(), Parent = result });
            // The NAZ_KlasaBezpieczenstwa text is copied unchanged; no mapping or validation of
            // the class is done.
            String deviceTypeCode = deviceRow["NAZ_KlasaBezpieczenstwa"].ToString();
            result.Values.Add(new TreeValue() { Key = "Class of protection", Value = deviceTypeCode, Parent = result });
            return result;
        }

        /// <summary>
        /// Builds the parent Test for one Pomiary row with Evaluation PASS; ParseTests may later
        /// lower it to FAIL. Date, inspector and norm are taken from the row, and any exception
        /// inside gives null instead of a test.
        /// </summary>
        private Test CreateTest(DataRow testRow, Tree parent) {
            try {
                // DateTime.Now is kept only when both date columns are empty. When a column is
                // non-empty but does not parse, TryParse still writes its out argument and sets it
                // to DateTime.MinValue, so the date becomes MinValue rather than now.
                DateTime testDate = DateTime.Now;
                // POM_DataPomiaru2 takes priority; POM_DataPomiaru is read only when the first
                // column is empty, not when it merely fails to parse.
                if (!String.IsNullOrEmpty(testRow["POM_DataPomiaru2"].ToString())) {
                    DateTime.TryParse(testRow["POM_DataPomiaru2"].ToString(), out testDate);
                } else if (!String.IsNullOrEmpty(testRow["POM_DataPomiaru"].ToString())) { //In case of old one broken :v
                    DateTime.TryParse(testRow["POM_DataPomiaru"].ToString(), out testDate);
                }

                // Only Hour, Minute and Second of the parsed time are added, so any date part in
                // the time column is ignored. Example: a date parsed as midnight plus the time
                // "14:05:09" ends at 14:05:09 on that day. If the date already held a time of day,
                // or fell back to Now, the time is added on top of it.
                if (!String.IsNullOrEmpty(testRow["POM_CzasPomiaru2"].ToString())) {
                    DateTime hours;
                    if (DateTime.TryParse(testRow["POM_CzasPomiaru2"].ToString(), out hours)) {
                        testDate = testDate.AddHours(hours.Hour);
                        testDate = testDate.AddMinutes(hours.Minute);
                        testDate = testDate.AddSeconds(hours.Second);
                    }
                } else {
                    // The second time column is used only when POM_CzasPomiaru2 is empty; a
                    // non-empty but unparsable POM_CzasPomiaru2 adds no time at all and does not
                    // fall back.
                    DateTime hours;
                    if (!String.IsNullOrEmpty(testRow["POM_CzasPomiaru"].ToString()) && DateTime.TryParse(testRow["POM_CzasPomiaru"].ToString(), out hours)) {
                        testDate = testDate.AddHours(hours.Hour);
                        testDate = testDate.AddMinutes(hours.Minute);
                        testDate = testDate.AddSeconds(hours.Second);
                    }
                }

                SettingsProvider.SettingsDBContext settingsContext = SettingsProvider.ZalraNiaSettings.SettingsContext;

                // The inspector is matched by exact equality of Login with the POM_Pomiarowiec
                // text, so a name differing only in case or spacing counts as a different
                // inspector.
                String inspectorName = testRow["POM_Pomiarowiec"].ToString();

                Inspector inspector = settingsContext.Inspectors.Where(i => i.Login == inspectorName).FirstOrDefault();

                // An unknown inspector is saved straight away, so later tests with the same name
                // find it, and this test is linked to it.
                if (inspector == null && !String.IsNullOrEmpty(inspectorName)) {
                    // The row holds nothing but the name, so it serves as both Login and Name, and
                    // the inspector type is fixed.
                    inspector = new Inspector() { Login = inspectorName, Name = inspectorName, Type = InspectorType.TesterOnlyInspector };
                    settingsContext.Inspectors.Add(inspector);
                    settingsContext.SaveChanges();
                }

                //Setting values from test database
                Test testData = new Test() {
                    Date = testDate,
                    Evaluation = Evaluation.PASS,
                    Parent = parent,
                    InspectorId = (inspector != null) ? inspector.Id : -1
                };

                // POM_Norma goes through GetTranslation, so a norm missing from the XML is stored
                // under its raw text; an empty norm leaves Sequence unset.
                String sequence = testRow["POM_Norma"].ToString();
                if (!String.IsNullOrEmpty(sequence)) {
                    testData.Sequence = GetTranslation(sequence);
                }

                return testData;
            } catch (Exception) {
                // Any exception, such as a missing column in the row or a failed SaveChanges,
                // gives null. The exception is not logged here, unlike in GetDevices and GetTests.
                return null;
            }
        }

        /// <summary>
        /// Gets devices for department.
        /// </summary>
        /// <param name="structureConnection"> String sql connection</param>
        /// <param name="departmentId"> Department id, which devices will be fetched</param>
        /// <returns>DataTable for foreach loop iterations</returns>
        private DataTable GetDevices(OleDbConnection structureConnection, String departmentId) {
            // Selects every Narzedzia row whose WYD_ID equals the department id text, e.g. "-1"
            // for the synthetic default customer; each returned row becomes one device.
            try {
                // OLE DB binds parameters by position, not by name, so "@departmentId" is only a
                // label and the single added parameter fills the single placeholder. VarChar sends
                // the id as text, matching the ToString value Import passes.
                using (OleDbCommand command = new OleDbCommand("SELECT * FROM `Narzedzia` WHERE `WYD_ID`=@departmentId;", structureConnection)) {
                    OleDbParameter parameter = new OleDbParameter();
                    parameter.OleDbType = OleDbType.VarChar;
                    parameter.ParameterName = "@departmentId";
                    parameter.Value = departmentId;
                    command.Parameters.Add(parameter);

                    using (OleDbDataAdapter sqlDataAdapter = new OleDbDataAdapter(command)) {
                        DataSet dataSet = new DataSet();
                        sqlDataAdapter.Fill(dataSet, "Narzedzia");

                        // The table lives in a local DataSet created for this call; Import only
                        // enumerates its rows.
                        return dataSet.Tables["Narzedzia"];
                    }
                }
            } catch (Exception ex) {
                Logger.LogError(ex);
                // Null is returned after logging, and Import then fails when it reads Rows, ending
                // the whole import.
                return null;
            }
        }

        /// <summary>
        /// Uses the same query pattern as GetDevices against the second file, selecting Pomiary
        /// rows whose NAZ_ID equals the device's NAZk_1_ID text; each returned row becomes one Test
        /// of that device.
        /// </summary>
        private DataTable GetTests(OleDbConnection testsConnection, String deviceId) {
            try {
                using (OleDbCommand command = new OleDbCommand("SELECT * FROM `Pomiary` WHERE `NAZ_ID`=@deviceId;", testsConnection)) {
                    OleDbParameter parameter = new OleDbParameter();
                    parameter.OleDbType = OleDbType.VarChar;
                    parameter.ParameterName = "@deviceId";
                    parameter.Value = deviceId;
                    command.Parameters.Add(parameter);

                    using (OleDbDataAdapter sqlDataAdapter = new OleDbDataAdapter(command)) {
                        DataSet dataSet = new DataSet();
                        sqlDataAdapter.Fill(dataSet, "Pomiary");

                        return dataSet.Tables["Pomiary"];
                    }
                }
            } catch (Exception ex) {
                Logger.LogError(ex);
                // As in GetDevices, a null return stops Import through its outer catch after this
                // log entry.
                return null;
            }
        }

        /// <summary>
        /// Splits one Pomiary row into ElectricalTest entries, each with Parent set to parentTest,
        /// then gives each the parent's date and sets the parent to FAIL when any non-Power entry
        /// is not PASS. Most blocks follow one pattern. A "POM_MW_" column is read as the value and
        /// the matching "POM_GW_" column as the limit, and each non-empty one is added as a result.
        /// The entry is kept only when both were added (Count &gt; 1) and is then evaluated with
        /// CheckResult, so in those blocks CheckResult always receives two non-empty strings.
        /// </summary>
        private List<ElectricalTest> ParseTests(DataRow testRow, Test parentTest) {
            List<ElectricalTest> tests = new List<ElectricalTest>();
            // value and limit are shared by every block below, so each block must assign both
            // before testing them; a block that read only one of them would see the previous
            // block's other column.
            String value = String.Empty;
            String limit = String.Empty;

            //Visual inspection
            ElectricalTest tempVisualInspection = new ElectricalTest();
            // The visual inspection entry is always added, unlike every other block. Its verdict
            // comes from POM_WO_INNE through ParseEvaluation: only text Boolean.TryParse accepts
            // gives PASS or FAIL, and anything else gives SKIP, which the final loop turns into a
            // parent FAIL.
            tempVisualInspection.Parent = parentTest;
            tempVisualInspection.Type = "VisualInspection";
            //Performing evaluation
            tempVisualInspection.Evaluation = ParseEvaluation(GetValue(testRow, "POM_WO_INNE"));
            //Setting values
            String[] inspectionFields = { "POM_WO_SZBZ", "POM_WO_OIEUBZ", "POM_WO_SIBZ", "POM_WO_SPWOGBZ", "POM_WO_SPWOGBZ_1", "POM_WO_SIBZ_1" };
            // Each non-empty inspection column is stored with the column name itself as the key;
            // empty columns add nothing.
            foreach (String field in inspectionFields) {
                String inspectionValue = GetValue(testRow, field);
                if (!String.IsNullOrEmpty(inspectionValue)) {
                    tempVisualInspection.ElectricalResults.Add(new ElectricalResult() { Key = field, Value = inspectionValue, Parent = tempVisualInspection });
                }
            }
            tests.Add(tempVisualInspection);

            //Technolog points
            ElectricalTest protectiveConductorResistance = new ElectricalTest();
            protectiveConductorResistance.Type = "RPE";
            protectiveConductorResistance.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_RSL");
            limit = GetValue(testRow, "POM_GW_RSL");
            if (!String.IsNullOrEmpty(value)) {
                protectiveConductorResistance.ElectricalResults.Add(new ElectricalResult() { Key = "RPE", Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                protectiveConductorResistance.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit });
            }
            // Example: value "0,12Ω" and limit "<0,3Ω" give two results and CheckResult returns
            // "True", so the entry is kept as PASS. With the limit column empty only one result
            // exists, and the entry is dropped without affecting the parent's verdict.
            if (protectiveConductorResistance.ElectricalResults.Count > 1) {
                protectiveConductorResistance.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(protectiveConductorResistance);
            }

            ElectricalTest protectiveConductorDelta = new ElectricalTest();
            // This is a second "RPE" entry, told apart from the first only by its result keys
            // "RPEDelta" and "Max Limit".
            protectiveConductorDelta.Type = "RPE";
            protectiveConductorDelta.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_RDIFFSL");
            limit = GetValue(testRow, "POM_GW_RDIFFSL");
            if (!String.IsNullOrEmpty(value)) {
                protectiveConductorDelta.ElectricalResults.Add(new ElectricalResult() { Key = "RPEDelta", Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                protectiveConductorDelta.ElectricalResults.Add(new ElectricalResult() { Key = "Max Limit", Value = limit });
            }
            if (protectiveConductorDelta.ElectricalResults.Count > 1) {
                protectiveConductorDelta.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(protectiveConductorDelta);
            }

            ElectricalTest insulationResistance = new ElectricalTest();
            // Insulation collects up to five results and is kept when any two are present, so it
            // can be kept with no limit at all; its evaluation is set only when POM_GW_RISO is
            // filled.
            insulationResistance.Type = "RISO";
            insulationResistance.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_RISO");
            limit = GetValue(testRow, "POM_GW_RISO");
            if (!String.IsNullOrEmpty(value)) {
                insulationResistance.ElectricalResults.Add(new ElectricalResult() { Key = "RISO", Value = value, Parent = insulationResistance });
            }
            if (!String.IsNullOrEmpty(limit)) {
                insulationResistance.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = insulationResistance });
                // Evaluated here, before the UISO columns are read, because value and limit are
                // overwritten just below. When the limit exists but RISO is empty, CheckResult
                // returns "", giving SKIP and so a parent FAIL.
                insulationResistance.Evaluation = ParseEvaluation(CheckResult(value, limit));
            }
            value = GetValue(testRow, "POM_MW_UISO");
            if (!String.IsNullOrEmpty(value)) {
                insulationResistance.ElectricalResults.Add(new ElectricalResult() { Key = "UISO", Value = value, Parent = insulationResistance });
            }
            limit = GetValue(testRow, "POM_GW_UISO");
            if (!String.IsNullOrEmpty(limit)) {
                insulationResistance.ElectricalResults.Add(new ElectricalResult() { Key = "UISO_Min", Value = limit, Parent = insulationResistance });
            }
            value = GetValue(testRow, "POM_MW_RISO_UNOM");
            if (!String.IsNullOrEmpty(value)) {
                insulationResistance.ElectricalResults.Add(new ElectricalResult() { Key = "Un", Value = value, Parent = insulationResistance });
            }
            // Count > 1 can be met by UISO and Un alone, without any RISO value or limit.
            if (insulationResistance.ElectricalResults.Count > 1) {
                tests.Add(insulationResistance);
            }

            ElectricalTest differentialCurrent = new ElectricalTest();
            differentialCurrent.Type = "Idelta";
            differentialCurrent.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IDIFF");
            limit = GetValue(testRow, "POM_GW_IDIFF");
            if (!String.IsNullOrEmpty(value)) {
                differentialCurrent.ElectricalResults.Add(new ElectricalResult() { Key = "Idelta", Value = value, Parent = differentialCurrent });
            }
            if (!String.IsNullOrEmpty(limit)) {
                differentialCurrent.ElectricalResults.Add(new ElectricalResult() { Key = "Idelta_Max", Value = limit, Parent = differentialCurrent });
            }
            if (differentialCurrent.ElectricalResults.Count > 1) {
                differentialCurrent.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(differentialCurrent);
            }

            ElectricalTest voltageInspectionAC1 = new ElectricalTest();
            voltageInspectionAC1.Type = "U";
            voltageInspectionAC1.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_UAC1");
            limit = GetValue(testRow, "POM_GW_UAC1");
            if (!String.IsNullOrEmpty(value)) {
                voltageInspectionAC1.ElectricalResults.Add(new ElectricalResult() { Key = "U", Value = value, Parent = voltageInspectionAC1 });
            }
            if (!String.IsNullOrEmpty(limit)) {
                voltageInspectionAC1.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = voltageInspectionAC1 });
            }
            if (voltageInspectionAC1.ElectricalResults.Count > 1) {
                // The three voltage entries share Type "U". The extra "Type" result holds the
                // translated AC or DC label, or the raw key "U_TYPE_AC" or "U_TYPE_DC" when the
                // XML lacks it. It is added after the Count > 1 check, so it never makes an entry
                // qualify.
                voltageInspectionAC1.ElectricalResults.Add(new ElectricalResult() { Key = "Type", Value = GetTranslation("U_TYPE_AC"), Parent = voltageInspectionAC1 });
                voltageInspectionAC1.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(voltageInspectionAC1);
            }

            ElectricalTest voltageInspectionAC2 = new ElectricalTest();
            voltageInspectionAC2.Type = "U";
            voltageInspectionAC2.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_UAC2");
            limit = GetValue(testRow, "POM_GW_UAC2");
            if (!String.IsNullOrEmpty(value)) {
                voltageInspectionAC2.ElectricalResults.Add(new ElectricalResult() { Key = "U", Value = value, Parent = voltageInspectionAC2 });
            }
            if (!String.IsNullOrEmpty(limit)) {
                voltageInspectionAC2.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = voltageInspectionAC2 });
            }
            if (voltageInspectionAC2.ElectricalResults.Count > 1) {
                voltageInspectionAC2.ElectricalResults.Add(new ElectricalResult() { Key = "Type", Value = GetTranslation("U_TYPE_AC"), Parent = voltageInspectionAC2 });
                voltageInspectionAC2.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(voltageInspectionAC2);
            }

            ElectricalTest voltageInspectionDC = new ElectricalTest();
            voltageInspectionDC.Type = "U";
            voltageInspectionDC.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_VDC");
            limit = GetValue(testRow, "POM_GW_VDC");
            if (!String.IsNullOrEmpty(value)) {
                voltageInspectionDC.ElectricalResults.Add(new ElectricalResult() { Key = "U", Value = value, Parent = voltageInspectionDC });
            }
            if (!String.IsNullOrEmpty(limit)) {
                voltageInspectionDC.ElectricalResults.Add(new ElectricalResult() { Key = "Limit", Value = limit, Parent = voltageInspectionDC });
            }
            if (voltageInspectionDC.ElectricalResults.Count > 1) {
                voltageInspectionDC.ElectricalResults.Add(new ElectricalResult() { Key = "Type", Value = GetTranslation("U_TYPE_DC"), Parent = voltageInspectionDC });
                voltageInspectionDC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(voltageInspectionDC);
            }

            ElectricalTest tempIPE = null;
            // CreateIPEMeasurement leaves Parent unset, so it is assigned here, and only for a
            // non-null entry. The measured-value column name also serves as the mode key looked up
            // in the translation XML.
            tempIPE = CreateIPEMeasurement(testRow, "POM_MW_IPESPAWARKI1", "POM_GW_IPESPAWARKI1", "POM_MW_IPESPAWARKI1");
            if (tempIPE != null) {
                tempIPE.Parent = parentTest;
                tests.Add(tempIPE);
            }
            tempIPE = CreateIPEMeasurement(testRow, "POM_MW_IPESPAWARKI2", "POM_GW_IPESPAWARKI2", "POM_MW_IPESPAWARKI2");
            if (tempIPE != null) {
                tempIPE.Parent = parentTest;
                tests.Add(tempIPE);
            }
            tempIPE = CreateIPEMeasurement(testRow, "POM_MW_IPESPAWARKI3", "POM_GW_IPESPAWARKI3", "POM_MW_IPESPAWARKI3");
            if (tempIPE != null) {
                tempIPE.Parent = parentTest;
                tests.Add(tempIPE);
            }

            // IPA follows the common value and limit pattern, with keys "IPA" and "IPA_Max" and no
            // mode result.
            ElectricalTest tempIPA = new ElectricalTest();
            tempIPA.Parent = parentTest;
            tempIPA.Type = "IPA";
            value = GetValue(testRow, "POM_MW_IPANC");
            limit = GetValue(testRow, "POM_GW_IPANC");
            if (!String.IsNullOrEmpty(value)) {
                tempIPA.ElectricalResults.Add(new ElectricalResult() { Key = "IPA", Value = value, Parent = tempIPA });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempIPA.ElectricalResults.Add(new ElectricalResult() { Key = "IPA_Max", Value = limit, Parent = tempIPA });
            }
            if (tempIPA.ElectricalResults.Count > 1) {
                tempIPA.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempIPA);
            }

            ElectricalTest tempIPE2 = new ElectricalTest();
            tempIPE2.Type = "IPE";
            tempIPE2.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IEANC");
            limit = GetValue(testRow, "POM_GW_IEANC");
            if (!String.IsNullOrEmpty(value)) {
                tempIPE2.ElectricalResults.Add(new ElectricalResult() { Parent = tempIPE2, Key = "IPE", Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempIPE2.ElectricalResults.Add(new ElectricalResult() { Parent = tempIPE2, Key = "IPE_Max", Value = limit });
            }
            if (tempIPE2.ElectricalResults.Count > 1) {
                // The mode label is looked up under the measured-value column name, the same
                // convention CreateIPEMeasurement uses for the other IPE entries.
                tempIPE2.ElectricalResults.Add(new ElectricalResult() { Parent = tempIPE2, Key = "Mode", Value = GetTranslation("POM_MW_IEANC") });
                tempIPE2.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempIPE2);
            }

            ElectricalTest tempILC = new ElectricalTest();
            // The three "ILC" entries use identical result keys and carry no mode result, so
            // nothing in a stored entry records which column pair it came from.
            tempILC.Type = "ILC";
            tempILC.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IEASFC");
            limit = GetValue(testRow, "POM_GW_IEASFC");
            if (!String.IsNullOrEmpty(value)) {
                tempILC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = tempILC, Key = "ILC" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempILC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = tempILC, Key = "ILC_Max" });
            }
            if (tempILC.ElectricalResults.Count > 1) {
                tempILC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempILC);
            }

            ElectricalTest tempILCLN = new ElectricalTest();
            tempILCLN.Type = "ILC";
            tempILCLN.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IGNC");
            limit = GetValue(testRow, "POM_GW_IGNC");
            if (!String.IsNullOrEmpty(value)) {
                tempILCLN.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = tempILCLN, Key = "ILC" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempILCLN.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = tempILCLN, Key = "ILC_Max" });
            }
            if (tempILCLN.ElectricalResults.Count > 1) {
                tempILCLN.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempILCLN);
            }

            ElectricalTest tempILCLPE = new ElectricalTest();
            tempILCLPE.Parent = parentTest;
            tempILCLPE.Type = "ILC";
            value = GetValue(testRow, "POM_MW_IGSFC");
            limit = GetValue(testRow, "POM_GW_IGSFC");
            if (!String.IsNullOrEmpty(value)) {
                tempILCLPE.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = tempILCLPE, Key = "ILC" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempILCLPE.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = tempILCLPE, Key = "ILC_Max" });
            }
            if (tempILCLPE.ElectricalResults.Count > 1) {
                tempILCLPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempILCLPE);
            }

            ElectricalTest templIPL = new ElectricalTest();
            templIPL.Parent = parentTest;
            templIPL.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPAACNC");
            limit = GetValue(testRow, "POM_GW_IPAACNC");
            if (!String.IsNullOrEmpty(value)) {
                templIPL.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = templIPL, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                templIPL.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = templIPL, Key = "IPL_Max" });
            }
            if (templIPL.ElectricalResults.Count > 1) {
                // The six "IPL" entries differ only by this "Mode" result, whose text is the
                // translation of each block's measured-value column name.
                templIPL.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPAACNC"), Parent = templIPL, Key = "Mode" });
                templIPL.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(templIPL);
            }

            ElectricalTest temIPLCPE = new ElectricalTest();
            temIPLCPE.Type = "IPL";
            temIPLCPE.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IPAACSFC");
            limit = GetValue(testRow, "POM_GW_IPAACSFC");
            if (!String.IsNullOrEmpty(value)) {
                temIPLCPE.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = temIPLCPE, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                temIPLCPE.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = temIPLCPE, Key = "IPL_Max" });

            }
            if (temIPLCPE.ElectricalResults.Count > 1) {
                temIPLCPE.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPAACSFC"), Parent = temIPLCPE, Key = "Mode" });
                temIPLCPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(temIPLCPE);
            }

            ElectricalTest templIPLADC = new ElectricalTest();
            templIPLADC.Type = "IPL";
            templIPLADC.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IPADCNC");
            limit = GetValue(testRow, "POM_GW_IPADCNC");
            if (!String.IsNullOrEmpty(value)) {
                templIPLADC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = templIPLADC, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                templIPLADC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = templIPLADC, Key = "IPL_Max" });

            }
            if (templIPLADC.ElectricalResults.Count > 1) {
                templIPLADC.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPADCNC"), Parent = templIPLADC, Key = "Mode" });
                templIPLADC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(templIPLADC);
            }

            ElectricalTest templIPLADCPE = new ElectricalTest();
            templIPLADCPE.Type = "IPL";
            templIPLADCPE.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_IPADCSFC");
            limit = GetValue(testRow, "POM_GW_IPADCSFC");
            if (!String.IsNullOrEmpty(value)) {
                templIPLADCPE.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = templIPLADCPE, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                templIPLADCPE.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = templIPLADCPE, Key = "IPL_Max" });

            }
            if (templIPLADCPE.ElectricalResults.Count > 1) {
                templIPLADCPE.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPADCSFC"), Parent = templIPLADCPE, Key = "Mode" });
                templIPLADCPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(templIPLADCPE);
            }

            ElectricalTest templIPLHACNC = new ElectricalTest();
            templIPLHACNC.Parent = parentTest;
            templIPLHACNC.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHACNC");
            limit = GetValue(testRow, "POM_GW_IPHACNC");
            if (!String.IsNullOrEmpty(value)) {
                templIPLHACNC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = templIPLHACNC, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                templIPLHACNC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = templIPLHACNC, Key = "IPL_Max" });

            }
            if (templIPLHACNC.ElectricalResults.Count > 1) {
                templIPLHACNC.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPHACNC"), Parent = templIPLHACNC, Key = "Mode" });
                templIPLHACNC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(templIPLHACNC);
            }

            ElectricalTest templIPLHACSFC = new ElectricalTest();
            templIPLHACSFC.Parent = parentTest;
            templIPLHACSFC.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHACSFC");
            limit = GetValue(testRow, "POM_GW_IPHACSFC");
            if (!String.IsNullOrEmpty(value)) {
                templIPLHACSFC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = templIPLHACSFC, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                templIPLHACSFC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = templIPLHACSFC, Key = "IPL_Max" });

            }
            if (templIPLHACSFC.ElectricalResults.Count > 1) {
                templIPLHACSFC.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPHACSFC"), Parent = templIPLHACSFC, Key = "Mode" });
                templIPLHACSFC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(templIPLHACSFC);
            }

            ElectricalTest templIPLDCNC = new ElectricalTest();
            templIPLDCNC.Parent = parentTest;
            templIPLDCNC.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHDCNC");
            limit = GetValue(testRow, "POM_GW_IPHDCNC");
            if (!String.IsNullOrEmpty(value)) {
                templIPLDCNC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = templIPLDCNC, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                templIPLDCNC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = templIPLDCNC, Key = "IPL_Max" });

            }
            if (templIPLDCNC.ElectricalResults.Count > 1) {
                templIPLDCNC.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPHDCNC"), Parent = templIPLDCNC, Key = "Mode" });
                templIPLDCNC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(templIPLDCNC);
            }

            ElectricalTest tempIPLHDCSFC = new ElectricalTest();
            tempIPLHDCSFC.Parent = parentTest;
            tempIPLHDCSFC.Type = "IPL";
            value = GetValue(testRow, "POM_MW_IPHDCSFC");
            limit = GetValue(testRow, "POM_GW_IPHDCSFC");
            if (!String.IsNullOrEmpty(value)) {
                tempIPLHDCSFC.ElectricalResults.Add(new ElectricalResult() { Value = value, Parent = tempIPLHDCSFC, Key = "IPL" });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempIPLHDCSFC.ElectricalResults.Add(new ElectricalResult() { Value = limit, Parent = tempIPLHDCSFC, Key = "IPL_Max" });

            }
            if (tempIPLHDCSFC.ElectricalResults.Count > 1) {
                tempIPLHDCSFC.ElectricalResults.Add(new ElectricalResult() { Value = GetTranslation("POM_MW_IPHDCSFC"), Parent = tempIPLHDCSFC, Key = "Mode" });
                tempIPLHDCSFC.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempIPLHDCSFC);
            }

            ElectricalTest tempRISO500 = new ElectricalTest();
            tempRISO500.Parent = parentTest;
            // The RISO500 and RISO1000 columns are stored under the types "RSPE" and "RLNS". Their
            // limits are keyed as minimums, but CheckResult takes the direction from the "<" or
            // ">" in the limit text, not from the key.
            tempRISO500.Type = "RSPE";
            value = GetValue(testRow, "POM_MW_RISO500");
            limit = GetValue(testRow, "POM_GW_RISO500");
            if (!String.IsNullOrEmpty(value)) {
                tempRISO500.ElectricalResults.Add(new ElectricalResult() { Key = "RSPE", Parent = tempRISO500, Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempRISO500.ElectricalResults.Add(new ElectricalResult() { Key = "RSPE_Min", Parent = tempRISO500, Value = limit });
            }
            if (tempRISO500.ElectricalResults.Count > 1) {
                tempRISO500.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempRISO500);
            }

            ElectricalTest tempRISO1000 = new ElectricalTest();
            tempRISO1000.Parent = parentTest;
            tempRISO1000.Type = "RLNS";
            value = GetValue(testRow, "POM_MW_RISO1000");
            limit = GetValue(testRow, "POM_GW_RISO1000");
            if (!String.IsNullOrEmpty(value)) {
                tempRISO1000.ElectricalResults.Add(new ElectricalResult() { Key = "RLNS", Parent = tempRISO1000, Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempRISO1000.ElectricalResults.Add(new ElectricalResult() { Key = "RLNS_Min", Parent = tempRISO1000, Value = limit });
            }
            if (tempRISO1000.ElectricalResults.Count > 1) {
                tempRISO1000.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempRISO1000);
            }

            ElectricalTest tempIT = new ElectricalTest();
            tempIT.Parent = parentTest;
            // IT, ISUB and HvTest below follow the common pattern; ISUB takes its columns from
            // POM_MW_EGA and POM_GW_EGA, and HvTest stores its value and limit under "U" and
            // "U_Min".
            tempIT.Type = "IT";
            value = GetValue(testRow, "POM_MW_IT");
            limit = GetValue(testRow, "POM_GW_IT");
            if (!String.IsNullOrEmpty(value)) {
                tempIT.ElectricalResults.Add(new ElectricalResult() { Key = "IT", Parent = tempIT, Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempIT.ElectricalResults.Add(new ElectricalResult() { Key = "IT_Max", Parent = tempIT, Value = limit });
            }
            if (tempIT.ElectricalResults.Count > 1) {
                tempIT.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempIT);
            }

            ElectricalTest tempISUB = new ElectricalTest();
            tempISUB.Type = "ISUB";
            tempISUB.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_EGA");
            limit = GetValue(testRow, "POM_GW_EGA");
            if (!String.IsNullOrEmpty(value)) {
                tempISUB.ElectricalResults.Add(new ElectricalResult() { Key = "ISUB", Parent = tempISUB, Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempISUB.ElectricalResults.Add(new ElectricalResult() { Key = "ISUB_Max", Parent = tempISUB, Value = limit });
            }
            if (tempISUB.ElectricalResults.Count > 1) {
                tempISUB.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempISUB);
            }

            ElectricalTest tempHighVoltage = new ElectricalTest();
            tempHighVoltage.Parent = parentTest;
            tempHighVoltage.Type = "HvTest";
            value = GetValue(testRow, "POM_MW_TWN");
            limit = GetValue(testRow, "POM_GW_TWN");
            if (!String.IsNullOrEmpty(value)) {
                tempHighVoltage.ElectricalResults.Add(new ElectricalResult() { Key = "U", Parent = tempHighVoltage, Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempHighVoltage.ElectricalResults.Add(new ElectricalResult() { Key = "U_Min", Parent = tempHighVoltage, Value = limit });
            }
            if (tempHighVoltage.ElectricalResults.Count > 1) {
                tempHighVoltage.Evaluation = ParseEvaluation(CheckResult(value, limit));
                tests.Add(tempHighVoltage);
            }

            // The Power entry has no limits. It is kept when at least two of its six columns are
            // filled and is marked Evaluation.Other instead of being checked; for example, PMAX
            // alone gives one result and the entry is dropped.
            ElectricalTest powerValues = new ElectricalTest();
            powerValues.Type = "Power";
            powerValues.Parent = parentTest;
            value = GetValue(testRow, "POM_MW_PMAX");
            if (!String.IsNullOrEmpty(value)) {
                powerValues.ElectricalResults.Add(new ElectricalResult() { Key = "P", Parent = powerValues, Value = value });
            }
            value = GetValue(testRow, "POM_MW_PF");
            if (!String.IsNullOrEmpty(value)) {
                powerValues.ElectricalResults.Add(new ElectricalResult() { Key = "PF", Parent = powerValues, Value = value });
            }
            value = GetValue(testRow, "POM_MW_IMAX");
            if (!String.IsNullOrEmpty(value)) {
                powerValues.ElectricalResults.Add(new ElectricalResult() { Key = "I", Parent = powerValues, Value = value });
            }
            value = GetValue(testRow, "POM_MW_ZE");
            if (!String.IsNullOrEmpty(value)) {
                powerValues.ElectricalResults.Add(new ElectricalResult() { Key = "W", Parent = powerValues, Value = value });
            }
            value = GetValue(testRow, "POM_MW_T");
            if (!String.IsNullOrEmpty(value)) {
                powerValues.ElectricalResults.Add(new ElectricalResult() { Key = "Time", Parent = powerValues, Value = value });
            }
            value = GetValue(testRow, "POM_MW_VA");
            if (!String.IsNullOrEmpty(value)) {
                powerValues.ElectricalResults.Add(new ElectricalResult() { Key = "S", Parent = powerValues, Value = value });
            }
            if (powerValues.ElectricalResults.Count > 1) {
                powerValues.Evaluation = Evaluation.Other;
                tests.Add(powerValues);
            }


            // Runs after all entries exist so each gets the date CreateTest already computed for
            // the parent. Any entry other than Power that is not PASS, including a SKIP, sets the
            // parent to FAIL, and nothing sets it back to PASS. Because the visual inspection
            // entry is always present, a row with an empty POM_WO_INNE always leaves the parent at
            // FAIL.
            foreach (var t in tests) {
                t.Date = parentTest.Date;
                if (t.Evaluation != Evaluation.PASS && t.Type != "Power") {
                    parentTest.Evaluation = Evaluation.FAIL;
                }
            }

            return tests;
        }

        /// <summary>
        /// Builds one IPE entry from a value column and a limit column, and returns null unless
        /// both are non-empty. It then adds a "Mode" result translated from modeID and evaluates
        /// the entry with CheckResult. Parent is left for the caller to set.
        /// </summary>
        private ElectricalTest CreateIPEMeasurement(DataRow testRow, String valueID, String limitID, String modeID) {
            ElectricalTest tempIPE = new ElectricalTest();
            tempIPE.Type = "IPE";

            String value = GetValue(testRow, valueID);
            String limit = GetValue(testRow, limitID);
            if (!String.IsNullOrEmpty(value)) {
                tempIPE.ElectricalResults.Add(new ElectricalResult() { Parent = tempIPE, Key = "IPE", Value = value });
            }
            if (!String.IsNullOrEmpty(limit)) {
                tempIPE.ElectricalResults.Add(new ElectricalResult() { Parent = tempIPE, Key = "IPE_Max", Value = limit });
            }
            if (tempIPE.ElectricalResults.Count > 1) {
                tempIPE.ElectricalResults.Add(new ElectricalResult() { Parent = tempIPE, Key = "Mode", Value = GetTranslation(modeID) });
                tempIPE.Evaluation = ParseEvaluation(CheckResult(value, limit));
                return tempIPE;
            }
            return null;
        }

        private Boolean IsTestInformationAvailable(String[] fields) {
            try {
                foreach (String field in fields) {
                    if (!String.IsNullOrEmpty(field)) {
                        return true;
                    }
                }
                return false;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Maps CheckResult's output, or raw column text, to an Evaluation. Boolean.TryParse
        /// ignores case and surrounding spaces, so "True" gives PASS and "false" gives FAIL; "",
        /// null, "1" and "yes" all give SKIP.
        /// </summary>
        private Evaluation ParseEvaluation(String data) {
            //Default is SKIP
            Evaluation result = Evaluation.SKIP;

            Boolean tempBool = false;
            String tempString = data;
            if (String.IsNullOrEmpty(tempString)) {
                result = Evaluation.SKIP;
            } else if (Boolean.TryParse(tempString, out tempBool)) {
                if (tempBool) {
                    result = Evaluation.PASS;
                } else {
                    result = Evaluation.FAIL;
                }
            } else {
                result = Evaluation.SKIP;
            }

            return result;
        }

        /// <summary>
        /// A DBNull cell gives "" through ToString. A column missing from the table makes the
        /// indexer throw ArgumentException, which is caught and also gives "", so absent columns
        /// read as empty measurements instead of aborting the row.
        /// </summary>
        private String GetValue(DataRow row, String columnName) {
            try {
                return row[columnName].ToString();
            } catch (Exception) {
                return String.Empty;
            }
        }

        /// <summary>
        /// Looks up the element /MdbImporter/identificator in the XML from settings and returns the
        /// value of its first attribute. If the element or attribute is missing, the identificator
        /// itself comes back. The identificator is matched as an element name, not as XPath, so a
        /// norm name with spaces is simply not found.
        /// </summary>
        private String GetTranslation(String identificator) {
            // A leading slash makes SelectSingleNode search from the document root, whatever node
            // it is called on. The indexer returns the first child element with that name, and ?[
            // ] yields null when no MdbImporter root element exists.
            var node = this._translations.ChildNodes[0].SelectSingleNode("/MdbImporter")?[identificator];
            if (node != null && node.Attributes.Count > 0) {
                // Only the first attribute is read, whatever its name, so attribute order in the
                // XML decides which text comes back.
                return node.Attributes[0].Value;
            } else {
                return identificator;
            }
        }

        /// <summary>
        /// Checking result
        /// </summary>
        /// <param name="result">String value of measurment</param>
        /// <param name="limit">String value of limit</param>
        /// <returns>Value pass or fail all as string type</returns>
        private String CheckResult(String result, String limit) {
            // Returns "True" or "False" as text, or "" when either input is null or empty, for
            // ParseEvaluation to map. The limit carries the rule: "<" means the value must be
            // strictly below it, ">" strictly above it, and a limit with neither sign passes any
            // value.
            if (result == null || limit == null) return "";
            if (result.Length == 0 || limit.Length == 0) return "";
            if ((result.Length == 0) || (limit.Length == 0)) return "";

            String limit_operator = null;
            String unitR = null;
            String unitL = null;
            Double factorRnumeric;
            Double factorLnumeric;

            //Converting to US format punctuation
            result = result.Replace(',', '.');
            // Commas become dots on both sides so "0,3" and "0.3" read alike; parsing below always
            // uses "." as the decimal separator, whatever the current culture.
            limit = limit.Replace(',', '.');

            // "+", ">" and "<" are stripped from the value so markers like ">999MΩ" compare as
            // their number. Only "+" is stripped from the limit, because its "<" or ">" is still
            // needed as the operator.
            result = result.Replace("+", null);
            result = result.Replace(">", null);
            result = result.Replace("<", null);

            // TrimEnd makes the unit the last character even when the text ends with spaces.
            result = result.TrimEnd();
            limit = limit.TrimEnd();

            limit = limit.Replace("+", null);

            // If a limit contains both signs, ">" wins because it is checked last.
            if ((limit.IndexOf('<')) >= 0) limit_operator = "<";

            if ((limit.IndexOf('>')) >= 0) limit_operator = ">";

            // Example: a limit "0,3Ω" has no operator, so the result is "True" and the entry
            // passes whatever was measured.
            if (limit_operator == null) return (true).ToString();

            limit = limit.Replace(limit_operator, null);

            // The unit is just the last character of each string. The limit's last character must
            // be a unit HasUnit accepts and must equal the value's exactly, otherwise the answer
            // is "False". The ohm sign and the Greek capital omega are different characters, so
            // mixing them gives "False".
            unitL = limit.Substring(limit.Length - 1, 1);
            unitR = result.Substring(result.Length - 1, 1);

            if (HasUnit(unitL[0])) {
                if (unitL != unitR) {
                    return (false).ToString();
                } else {
                    // Replace removes every occurrence of the unit character, not only the last
                    // one.
                    result = result.Replace(unitR, null);
                    limit = limit.Replace(unitL, null);
                }
            } else {
                return (false).ToString();
            }

            // With no recognised prefix the factor is 1 on that side. In a mixed case such as
            // "500kΩ" against ">1M" followed by "Ω", the comparison is 5e5 > 1e6, which is false.
            factorRnumeric = 1;
            // Once the unit is gone, the new last character is checked for a prefix; "μ" and "u"
            // give 1e-6, and "k" and "K" give 1e3. Example: "2,1MΩ" becomes "2.1M" and then "2.1"
            // with factor 1e6, giving 2.1e6.
            String factorR = result.Substring(result.Length - 1, 1);
            switch (factorR) {
                case "n":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, -9);
                    break;
                case "μ":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, -6);
                    break;
                case "u":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, -6);
                    break;
                case "m":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, -3);
                    break;
                case "k":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, 3);
                    break;
                case "K":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, 3);
                    break;
                case "M":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, 6);
                    break;
                case "G":
                    result = result.Replace(factorR, null);
                    factorRnumeric = System.Math.Pow(10, 9);
                    break;
                default:
                    factorR = null;
                    factorRnumeric = 1;
                    break;
            }

            factorLnumeric = 1;
            // The limit gets the same prefix handling separately, so each side may use its own
            // prefix. For example, "1500kΩ" against ">1MΩ" compares 1.5e6 with 1e6 and gives
            // "True".
            String factorL = limit.Substring(limit.Length - 1, 1);
            switch (factorL) {
                case "n":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, -9);
                    break;

                case "μ":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, -6);
                    break;

                case "u":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, -6);
                    break;

                case "m":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, -3);
                    break;

                case "k":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, 3);
                    break;

                case "K":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, 3);
                    break;

                case "M":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, 6);
                    break;

                case "G":
                    limit = limit.Replace(factorL, null);
                    factorLnumeric = System.Math.Pow(10, 9);
                    break;

                default:
                    factorL = null;
                    factorLnumeric = 1;
                    break;
            }
            Double resultNumeric;
            Double limitNumeric;
            // A fresh NumberFormatInfo with "." as decimal separator keeps parsing independent of
            // culture. NumberStyles.Float allows leading and trailing spaces, a sign and an
            // exponent, but no group separators, so "1 000" fails to parse and gives "False".
            var f = new NumberFormatInfo();
            f.NumberDecimalSeparator = ".";

            if (!(Double.TryParse(result, NumberStyles.Float, f, out resultNumeric))) return (false).ToString();
            if (!(Double.TryParse(limit, NumberStyles.Float, f, out limitNumeric))) return (false).ToString();

            // Both sides are scaled to base units before the comparison, so the prefixes no longer
            // matter.
            resultNumeric = resultNumeric * factorRnumeric;
            limitNumeric = limitNumeric * factorLnumeric;

            // The comparison is strict in both directions: a value exactly at the limit gives
            // "False", e.g. 0.3 against "<0.3Ω".
            if (limit_operator == ">") {
                if (resultNumeric > limitNumeric) {
                    return (true).ToString();
                }
            } else {
                if (resultNumeric < limitNumeric) {
                    return (true).ToString();
                }
            }
            return (false).ToString();
        }

        /// <summary>
        /// Accepts 'A', 'V', 'S', 's' and both ohm code points as the single-character units
        /// CheckResult allows at the end of a limit; any other last character, such as a digit or
        /// 'W', makes CheckResult return "False".
        /// </summary>
        private bool HasUnit(Char unitG) {
            switch (unitG) {
                case 'A': return true;
                case 'V': return true;
                case '\u2126': return true;
                case '\u03A9': return true;
                case 'S': return true;
                case 's': return true;
            }
            return false;
        }
        #endregion
    }
}
