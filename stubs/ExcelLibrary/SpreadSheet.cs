// Stands in for ExcelLibrary's ExcelLibrary.SpreadSheet (Workbook, Worksheet, CellCollection, Cell),
// which is not served: only the members the code calls. Save writes a real .xls (BIFF8) through NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelLibrary.SpreadSheet
{
    public class Cell
    {
        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }

    public class CellCollection
    {
        internal readonly SortedDictionary<int, SortedDictionary<int, Cell>> Rows = new SortedDictionary<int, SortedDictionary<int, Cell>>();

        public Cell this[int row, int column]
        {
            get
            {
                SortedDictionary<int, Cell> cells;
                Cell cell;
                return Rows.TryGetValue(row, out cells) && cells.TryGetValue(column, out cell) ? cell : null;
            }
            set
            {
                SortedDictionary<int, Cell> cells;
                if (!Rows.TryGetValue(row, out cells))
                    Rows[row] = cells = new SortedDictionary<int, Cell>();
                cells[column] = value;
            }
        }
    }

    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
            Cells = new CellCollection();
        }

        public string Name { get; set; }

        public CellCollection Cells { get; private set; }
    }

    public class Workbook
    {
        public List<Worksheet> Worksheets { get; set; } = new List<Worksheet>();

        public void Save(string file)
        {
            var workbook = new HSSFWorkbook();
            foreach (Worksheet worksheet in Worksheets)
            {
                ISheet sheet = workbook.CreateSheet(worksheet.Name);
                foreach (var row in worksheet.Cells.Rows)
                {
                    IRow sheetRow = sheet.CreateRow(row.Key);
                    foreach (var cell in row.Value)
                    {
                        if (cell.Value == null || cell.Value.Value == null)
                            continue;
                        ICell sheetCell = sheetRow.CreateCell(cell.Key);
                        object value = cell.Value.Value;
                        if (value is string)
                            sheetCell.SetCellValue((string)value);
                        else if (value is DateTime)
                            sheetCell.SetCellValue((DateTime)value);
                        else if (value is bool)
                            sheetCell.SetCellValue((bool)value);
                        else if (value is IConvertible && !(value is char) && !(value is Enum))
                            sheetCell.SetCellValue(Convert.ToDouble(value));
                        else
                            sheetCell.SetCellValue(value.ToString());
                    }
                }
            }
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }
    }
}
