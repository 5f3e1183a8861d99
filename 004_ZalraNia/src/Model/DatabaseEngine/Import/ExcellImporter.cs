using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NPOI.SS.UserModel;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.ViewModel.Importer;

namespace ZalraNia.Model.DatabaseEngine.Import
{
    /// <summary>
    /// Reads the first sheet of a spreadsheet: its first row holds the column names, every further
    /// row one device. Rows sharing the customer columns go into one new customer database.
    /// </summary>
    public class ExcellImporter
    {
        /// <summary>
        /// The header row, or null when the file cannot be read.
        /// </summary>
        public List<string> GetColumns(string xlsPath)
        {
            try
            {
                List<Dictionary<string, string>> rows;
                // Empty header cells are dropped from this list, while ReadSheet keeps every
                // column position.
                return ReadSheet(xlsPath, out rows).Where(c => !string.IsNullOrEmpty(c)).ToList();
            }
            catch (Exception ex)
            {
                // Any read failure is logged and reported as null, so callers must check for null.
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Customers are told apart by their Id and Name columns; without customer columns all
        /// devices go to one customer named after the file. Each device row with a value in a
        /// mapped test column gets one test, dated at the import.
        /// </summary>
        public Task BeginImport(AdvancedExcellImporterViewModel Model)
        {
            // Runs on a worker thread; an exception here is not logged and surfaces only through
            // the returned Task.
            return Task.Factory.StartNew(() =>
            {
                List<Dictionary<string, string>> rows;
                ReadSheet(Model.DocumentPath, out rows);

                CustomerImporterViewModel customerMap = Model.CustomerViewModel;
                DeviceImporterViewModel deviceMap = Model.DeviceViewModel;
                string fileName = Path.GetFileNameWithoutExtension(Model.DocumentPath);

                // The newline keeps Id "A" with Name "BC" apart from Id "AB" with Name "C";
                // unmapped columns read as empty, so without customer columns all rows form one
                // group.
                foreach (var customerRows in rows.GroupBy(r => Cell(r, customerMap.IdColumn) + "\n" + Cell(r, customerMap.NameColumn)))
                {
                    var first = customerRows.First();
                    string customerId = Cell(first, customerMap.IdColumn);
                    string customerName = Cell(first, customerMap.NameColumn);
                    // An empty Id falls back to the Name, then to the file name; an empty Name
                    // then takes the Id, so both are never empty.
                    if (string.IsNullOrEmpty(customerId))
                        customerId = string.IsNullOrEmpty(customerName) ? fileName : customerName;
                    if (string.IsNullOrEmpty(customerName))
                        customerName = customerId;

                    Tree customer = new Tree() { Type = TreeType.Customer, TemplateId = 1, Name = customerName, ShortName = customerId };
                    customer.Values.Add(new TreeValue() { Key = "Id", Value = customerId, Parent = customer });
                    customer.Values.Add(new TreeValue() { Key = "Name", Value = customerName, Parent = customer });
                    AddFields(customer, customerMap.AdditionalFields, first);

                    foreach (var row in customerRows)
                    {
                        Tree device = new Tree()
                        {
                            Type = TreeType.Device,
                            TemplateId = 2,
                            Name = Cell(row, deviceMap.NameColumn),
                            ShortName = Cell(row, deviceMap.IdColumn),
                            SequenceId = Cell(row, deviceMap.SequenceIdColumn),
                            Parent = customer
                        };
                        device.Values.Add(new TreeValue() { Key = "Id", Value = device.ShortName, Parent = device });
                        device.Values.Add(new TreeValue() { Key = "Name", Value = device.Name, Parent = device });
                        // Cycle is stored only when a column is mapped, even if its cell is empty.
                        if (!string.IsNullOrEmpty(deviceMap.CycleColumn))
                            device.Values.Add(new TreeValue() { Key = "Cycle", Value = Cell(row, deviceMap.CycleColumn), Parent = device });
                        AddFields(device, deviceMap.AdditionalFields, row);

                        Test test = CreateTest(row, Model.TestRows, device);
                        if (test != null)
                            device.Tests.Add(test);
                        customer.Childs.Add(device);
                    }

                    // Each group becomes its own customer database; the context is only needed for
                    // the creation and is disposed at once.
                    IDatabaseContext context = ZalraNiaSettings.CreateCustomer(customer, false);
                    context.Dispose();
                }
            });
        }

        /// <summary>
        /// One electrical test per mapped test whose value or evaluation cell is filled; the test's
        /// evaluation is the worst of them (FAIL below SKIP below PASS).
        /// </summary>
        private Test CreateTest(Dictionary<string, string> row, IEnumerable<TestRowImporterViewModel> testRows, Tree device)
        {
            // DateTime.Now is taken per device, and all of that device's electrical tests share
            // it.
            Test test = new Test() { Date = DateTime.Now, Parent = device };
            // Mapped test rows without a test name are ignored.
            foreach (var testRow in testRows.Where(t => !string.IsNullOrEmpty(t.TestName)))
            {
                string value = Cell(row, testRow.ValueColumn);
                string evaluation = Cell(row, testRow.EvaluationColumn);
                if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(evaluation))
                    continue;

                Evaluation parsed;
                ElectricalTest electricalTest = new ElectricalTest()
                {
                    Type = testRow.TestName,
                    Date = test.Date,
                    Parent = test,
                    Evaluation = Enum.TryParse(evaluation, true, out parsed) ? parsed : Evaluation.SKIP
                };
                // The value may be empty when only the evaluation cell is filled.
                electricalTest.ElectricalResults.Add(new ElectricalResult() { Key = testRow.TestName, Value = value, IsDefault = true, Parent = electricalTest });
                if (!string.IsNullOrEmpty(Cell(row, testRow.LimitMinColumn)))
                    electricalTest.ElectricalResults.Add(new ElectricalResult() { Key = "Min Limit", Value = Cell(row, testRow.LimitMinColumn), IsLimit = true, Parent = electricalTest });
                if (!string.IsNullOrEmpty(Cell(row, testRow.LimitMaxColumn)))
                    electricalTest.ElectricalResults.Add(new ElectricalResult() { Key = "Max Limit", Value = Cell(row, testRow.LimitMaxColumn), IsLimit = true, Parent = electricalTest });
                test.ElectricalTests.Add(electricalTest);
            }
            if (test.ElectricalTests.Count == 0)
                return null;
            // Min picks the lowest enum value, so this depends on Evaluation declaring FAIL below
            // SKIP below PASS.
            test.Evaluation = test.ElectricalTests.Min(e => e.Evaluation);
            return test;
        }

        /// <summary>
        /// Additional columns are stored under their header name.
        /// </summary>
        private static void AddFields(Tree node, IEnumerable<string> columns, Dictionary<string, string> row)
        {
            foreach (string column in columns)
                node.Values.Add(new TreeValue() { Key = column, Value = Cell(row, column), Parent = node });
        }

        private static string Cell(Dictionary<string, string> row, string column)
        {
            string value;
            // A null column name, which is an unmapped column, or a header not in the sheet both
            // read as empty.
            if (column != null && row.TryGetValue(column, out value))
                return value;
            return string.Empty;
        }

        /// <summary>
        /// Cells are read as Excel shows them; rows with no filled cell are skipped. A repeated
        /// header keeps its first column.
        /// </summary>
        private static List<string> ReadSheet(string xlsPath, out List<Dictionary<string, string>> rows)
        {
            rows = new List<Dictionary<string, string>>();
            // ReadWrite sharing lets the file be read while another program holds it open for
            // writing.
            using (FileStream stream = new FileStream(xlsPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // WorkbookFactory detects the workbook format from the stream content, not from
                // the extension.
                IWorkbook workbook = WorkbookFactory.Create(stream);
                ISheet sheet = workbook.GetSheetAt(0);
                DataFormatter formatter = new DataFormatter();
                IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();

                // FirstRowNum is the first row present in the sheet, which need not be the sheet's
                // first row.
                IRow headerRow = sheet.GetRow(sheet.FirstRowNum);
                List<string> columns = new List<string>();
                if (headerRow == null)
                    return columns;
                for (int i = 0; i < headerRow.LastCellNum; i++)
                    columns.Add(formatter.FormatCellValue(headerRow.GetCell(i), evaluator).Trim());

                // Cells to the right of the last header cell are never read.
                for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    var values = new Dictionary<string, string>();
                    for (int i = 0; i < columns.Count; i++)
                    {
                        // Empty headers are skipped; for a repeated header only the first column's
                        // cell is stored.
                        if (!string.IsNullOrEmpty(columns[i]) && !values.ContainsKey(columns[i]))
                            values.Add(columns[i], formatter.FormatCellValue(row.GetCell(i), evaluator).Trim());
                    }
                    // Rows whose cells are all empty are dropped, like rows absent from the sheet.
                    if (values.Values.Any(v => !string.IsNullOrEmpty(v)))
                        rows.Add(values);
                }
                return columns;
            }
        }
    }
}
