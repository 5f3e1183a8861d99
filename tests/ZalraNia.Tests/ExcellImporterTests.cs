/*
 * Tests the spreadsheet import path. An .xls is built with NPOI, and its header row is read into
 * the import dialog's view model. A test-column mapping is added, and ExcellImporter writes a
 * customer database, which is reopened and checked. The file also checks that a non-workbook file
 * yields no columns, and that ColumnMappingEngine matches header text only in the language it was
 * created with.
 */
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using Xunit;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.DatabaseEngine.Import;
using ZalraNia.Model.Structure;
using ZalraNia.ViewModel.Importer;

namespace ZalraNia.Tests
{
    public class ExcellImporterTests
    {
        /// <summary>
        /// Writes every cell as a string on a single sheet, with row 0 as the header, and returns
        /// the path so the call can be nested.
        /// </summary>
        private static string Xls(string path, params string[][] rows)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Devices");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                    row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            using (var file = File.Create(path))
                workbook.Write(file);
            return path;
        }

        [Fact]
        public void SheetImportsIntoANewCustomerWithDevicesValuesAndTests()
        {
            string dir = DataFolder.Fresh();
            string[] header = { "Customer Name", "Customer Id", "Id", "Name", "Cycle", "Producer", "RPE", "RPE limit", "RPE verdict" };
            string xls = Xls(Path.Combine(dir, "devices.xls"), header,
                new[] { "Acme", "C7", "D1", "Drill", "12", "Bosch", "0.12", "0.30", "PASS" },
                new[] { "Acme", "C7", "D2", "Saw", "6", "Makita", "0.45", "0.30", "FAIL" });

            // The dialog reads the header and maps the columns it knows in the current language (EN).
            var model = new AdvancedExcellImporterViewModel(xls);
            // The columns are listed exactly as they appear in the header row, in the same order.
            Assert.Equal(header, model.AvailableColumns);
            model.TestRows.Add(new TestRowImporterViewModel { TestName = "RPE", ValueColumn = "RPE", LimitMaxColumn = "RPE limit", EvaluationColumn = "RPE verdict" });
            // BeginImport returns a task; Wait blocks until it finishes, so the database exists
            // before it is opened.
            new ExcellImporter().BeginImport(model).Wait();

            // The database file is found by the Customer Id value C7, not by the customer name.
            var context = ZalraNiaContext.CreateContext(DataFolder.FileOf("C7"), false);
            Assert.Equal("Acme", context.Customer.Name);
            // Sorting by ShortName fixes the order, so devices[1] is the Saw row.
            var devices = context.Trees.Where(t => t.Type == TreeType.Device).OrderBy(t => t.ShortName).ToList();
            Assert.Equal(new[] { "Drill", "Saw" }, devices.Select(d => d.Name));
            // Cycle and Producer have no test mapping, so they are stored on the device as text
            // values.
            Assert.Equal("6", devices[1].Values.Single(v => v.Key == "Cycle").Value);
            Assert.Equal("Makita", devices[1].Values.Single(v => v.Key == "Producer").Value);
            var rpe = devices[1].Tests.Single().ElectricalTests.Single();
            Assert.Equal(Evaluation.FAIL, devices[1].Tests.Single().Evaluation);
            // The value and the limit are copied as text from their columns, and the FAIL
            // evaluation matches the RPE verdict column.
            Assert.Equal(new[] { "RPE", "0.45", "0.30" }, new[] { rpe.Type, rpe.MainResult, rpe.MainLimit });
            Assert.Equal(Evaluation.PASS, devices[0].Tests.Single().Evaluation);
            context.Dispose();
        }

        [Fact]
        public void AFileThatIsNoSpreadsheetHasNoColumns()
        {
            string path = Path.Combine(DataFolder.Fresh(), "notes.xls");
            File.WriteAllText(path, "not a workbook");
            // A file that is not a workbook yields null rather than an exception.
            Assert.Null(new ExcellImporter().GetColumns(path));
        }

        [Fact]
        public void MappingRecognisesHeadersInTheCurrentLanguage()
        {
            bool selected;
            string id;
            Assert.True(new ColumnMappingEngine("pl").IsCustomerDescription("Nazwa klienta", out selected, out id));
            Assert.Equal("Name", id);
            Assert.False(selected);
            // The same header counts as a customer field, not as a device field.
            Assert.False(new ColumnMappingEngine("pl").IsDeviceDescription("Nazwa klienta", out selected, out id));

            Assert.True(new ColumnMappingEngine("NL").IsDeviceDescription("Serienummer", out selected, out id));
            Assert.Equal("SerialNo", id);
            Assert.True(selected);
            // Under NL the English header is not recognised, because matching uses only the
            // engine's language.
            Assert.False(new ColumnMappingEngine("NL").IsDeviceDescription("Serial no", out selected, out id));
        }
    }
}
