/*
 * Builds Excel workbooks on a background task in two ways: from a list of trees whose key/value
 * pairs become columns, or from every test found under a root tree, one row per test, with columns
 * chosen by the selected export links. The test export gathers tests depth-first, writes a header
 * row from the selected link fields, then fills each row from tree properties, node description
 * values, test properties or electrical test results, depending on the link's source table. The
 * export links given to the constructor are state that both the header and the rows read, and each
 * method saves a single sheet to the given path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Ionic.Zip;

using ExcelLibrary.SpreadSheet;
using ZalraNia.Model.Structure;
using ZalraNia.Properties;

namespace ZalraNia.Model.DatabaseEngine.Export
{
    public class ExcellExporter
    {
        /// <summary>
        /// Member names are compared with ExportLink.SourceName, and their declaration order sets
        /// the order in which tables fill the columns of each test row.
        /// </summary>
        public enum TableName { Node, NodeDescription, Tests,TestTypes };
        /// <summary>
        /// Compared with link field names; in this class only Inspector and TestingDevice get
        /// special handling, and other names fall through to reflection.
        /// </summary>
        public enum FixedFields { Id, Name, Localization, AddDate, ReTestDate, Evaluation, TestingDevice, Inspector, TestDate, Date };

        #region Privates
        /// <summary>
        /// Set only by the constructor that takes links, and read by the test export; the
        /// IsSelected flags on each link and on its fields decide which columns exist.
        /// </summary>
        private List<ExportLink> _tableLinks;
        #endregion


        #region Constructor

        public ExcellExporter()
        {
            
        }

        public ExcellExporter(List<ExportLink> TableLinks)
            : this()
        {
            _tableLinks = TableLinks;
        }

        #endregion

        #region Privates

        /// <summary>
        /// Gathers tests in depth-first pre-order, so a node's own tests come before its
        /// children's: a root holding T1 with one child holding T2 gives [T1, T2]. Returns an empty
        /// list, not null, when no node has tests.
        /// </summary>
        private List<Test> PreparetestList(Tree Root)
        {
            var Tests = new List<Test>();
            if (Root.Tests != null && Root.Tests.Count > 0)
            {
                Tests.AddRange(Root.Tests);
            }

            foreach (var child in Root.Childs)
            {
                var childTests = PreparetestList(child);
                if (childTests != null && childTests.Count > 0)
                {
                    Tests.AddRange(childTests);
                }
            }
            return Tests;
        }

        /// <summary>
        /// Writes row 0: two customer columns, then one column per selected field of each selected
        /// link, from column 2 onward, in _tableLinks order. Data rows fill columns in TableName
        /// order, so the header lines up only when selected links are listed in that order with one
        /// selected link per source name.
        /// </summary>
        private void PrepareFirstRow(Worksheet workSheet)
        {
            workSheet.Cells[0, 0] = new Cell("Customer Name");
            workSheet.Cells[0, 1] = new Cell("Customer Id");
            // This counter moves along row 0, so it is a column index.
            var row = 2;
            foreach (ExportLink link in _tableLinks)
            {
                if (link.IsSelected)
                {
                    foreach (LinkRow field in link.Fields)
                    {
                        if (field.IsSelected)
                        {
                            workSheet.Cells[0,row] = new Cell(field.Name);
                            row++;
                        }

                    }
                }
            }
        }
        #endregion


        #region Exported_Methods

        /// <summary>
        /// Header is the union of all keys in first-seen order, placed from column 1 in row 0, and
        /// each tree fills one row with its values under their key's column. For example, keys
        /// [A,B] then [B,C] give header A,B,C in columns 1 to 3, and the second tree writes B into
        /// column 2 and C into column 3. Column 0 stays empty.
        /// </summary>
        public Task ExportToExcell(List<Tree> Items, string FilePath)
        {
            return Task.Factory.StartNew(() =>
                {
                    var Columns = Items.Select(vv => vv.Values.Select(cc => cc.Key).ToList());

                    var Header = new List<string>();
                    foreach (var coll in Columns)
                    {
                        foreach (var i in coll)
                        {
                            if (!Header.Contains(i))
                            {
                                Header.Add(i);
                            }
                        }
                    }

                    var workBook = new Workbook();
                    var workSheet = new Worksheet("ZalraNia");

                    var row = 0;
                    var col = 1;

                    foreach (var i in Header)
                    {
                        workSheet.Cells[row, col] = new Cell(i);
                        col++;
                    }
                    col = 1;
                    row++;
                    foreach (Tree tree in Items)
                    {
                        foreach (TreeValue value in tree.Values)
                        {
                            if (Header.Contains(value.Key))
                            {
                                col = Header.IndexOf(value.Key) + 1;
                                workSheet.Cells[row, col] = new Cell(value.Value);
                            }
                        }
                        row++;
                    }
                    workBook.Worksheets = new List<Worksheet>() { workSheet };
                    workBook.Save(FilePath);
                    // Opens the saved file with the program the system associates with its
                    // extension.
                    Process.Start(FilePath);
                }
            );
        }

        /// <summary>
        /// Writes one row per test under Root, starting at row 1, and each row begins with the
        /// customer's Name and ShortName. Any existing file at the path is deleted first.
        /// </summary>
        public Task ExportToExcell(Tree Customer, Tree Root, string FilePath)
        {
            return Task.Factory.StartNew(() =>
                {
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    var workBook = new Workbook();
                    var workSheet = new Worksheet("ZalraNia");

                    List<Test> tests = PreparetestList(Root);
                    // Read once per export, so the switch below can match link names against
                    // property names by exact, case-sensitive comparison.
                    PropertyInfo[] treeProperties = typeof(Tree).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo[] testProperties = typeof(Test).GetProperties(BindingFlags.Public | BindingFlags.Instance);

                    int row = 1;
                    // With no tests, even the header row is left out.
                    if (tests != null && tests.Count > 0)
                    {
                        PrepareFirstRow(workSheet);
                        foreach (Test test in tests)
                        {
                            workSheet.Cells[row, 0] = new Cell(Customer.Name);
                            workSheet.Cells[row, 1] = new Cell(Customer.ShortName);
                            var col = 2;
                            foreach (TableName table in Enum.GetValues(typeof(TableName)))
                            {

                                // Only the first selected link whose SourceName equals the table
                                // name is used. A table with no selected link adds no columns.
                                ExportLink exportLink = _tableLinks.Where(l => l.SourceName == table.ToString() && l.IsSelected).FirstOrDefault();
                                if (exportLink != null)
                                {
                                    foreach (LinkRow link in exportLink.Fields)
                                    {
                                        if (link.IsSelected)
                                        {
                                           
                                            #region Switch
                                            PropertyInfo propertyInfo = null;
                                            switch (table)
                                            {
                                                case TableName.Node:
                                                    propertyInfo = treeProperties.Where(f => f.Name == link.Name).FirstOrDefault();
                                                    if (propertyInfo != null)
                                                    {
                                                        // Node fields come from the tree that owns the test,
                                                        // not from Root or the customer.
                                                        var val = propertyInfo.GetValue(test.Parent, null);
                                                        if (val != null)
                                                        {
                                                            workSheet.Cells[row, col] = new Cell(val.ToString());
                                                        }
                                                    }
                                                    break;
                                                case TableName.Tests:
                                                    // Inspector and TestingDevice hold objects, so their
                                                    // name and meter serial number are written instead,
                                                    // or an empty string when they are null.
                                                    if (link.Name == FixedFields.Inspector.ToString())
                                                    {
                                                        var insp = test.Inspector != null ? test.Inspector.Name : "";
                                                        workSheet.Cells[row, col] = new Cell(insp);
                                                    }
                                                    else if (link.Name == FixedFields.TestingDevice.ToString())
                                                    {
                                                        var insp = test.Meter != null ? test.Meter.SerialNo : "";
                                                        workSheet.Cells[row, col] = new Cell(insp);
                                                    }
                                                    else
                                                    {
                                                        propertyInfo = testProperties.Where(f => f.Name == link.Name).FirstOrDefault();
                                                        if (propertyInfo != null)
                                                        {
                                                            var val = propertyInfo.GetValue(test, null);
                                                            if (val != null)
                                                            {
                                                                workSheet.Cells[row, col] = new Cell(val.ToString());
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case TableName.NodeDescription:
                                                    // NodeDescription fields are key/value entries on
                                                    // the owning tree, looked up by key rather than by
                                                    // reflection.
                                                    var fieldVal = test.Parent.Values.Where(v => v.Key == link.Name).FirstOrDefault();
                                                    if (fieldVal != null)
                                                    {
                                                        workSheet.Cells[row, col] = new Cell(fieldVal.Value);
                                                    }
                                                    break;
                                                case TableName.TestTypes:
                                                    // The link field name is matched against the
                                                    // electrical test's Type, and only the first match
                                                    // is used.
                                                    var electricaltest = test.ElectricalTests.Where(t => t.Type == link.Name).FirstOrDefault();
                                                    if (electricaltest != null)
                                                    {
                                                        // The limit is appended only when present:
                                                        // MainResult "12" with MainLimit "10" gives "12
                                                        // Limit 10", and with no limit gives "12".
                                                        workSheet.Cells[row, col] = new Cell(electricaltest.MainResult + (!string.IsNullOrEmpty(electricaltest.MainLimit) ? " Limit " + electricaltest.MainLimit : ""));
                                                    }
                                                    break;
                                            }
                                            // Advances even when nothing was written, so a missing
                                            // value leaves a blank cell instead of shifting later
                                            // columns left.
                                            col++;
                                            #endregion
                                        }
                                    }
                                }
                            }
                            row++;
                        }
                    }

                    // Writes empty cells into column 0 of the 100 rows that follow the data (rows
                    // 1 to 100 when there are no tests), so the saved sheet always extends that
                    // far.
                    for(int i=0;i<100;i++)
                         workSheet.Cells[row + i, 0] = new Cell("" );

		            // Replaces the workbook's sheet list with this one sheet before saving over
		            // the path cleared at the start.
		            workBook.Worksheets = new List<Worksheet>() { workSheet };
                    workBook.Save(FilePath);
                }
            );
        }
        #endregion

    }
}
