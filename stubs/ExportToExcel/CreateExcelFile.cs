// Stands in for the public-domain "CreateExcelFile" helper class (namespace ExportToExcel), which the
// schedule export calls but which is not in this repo: only CreateExcelDocument(DataSet, string),
// writing a real .xlsx (one sheet per table, header row of column names) through NPOI.
using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ExportToExcel
{
    public class CreateExcelFile
    {
        public static bool CreateExcelDocument(DataSet ds, string excelFilename)
        {
            try
            {
                var workbook = new XSSFWorkbook();
                foreach (DataTable table in ds.Tables)
                {
                    ISheet sheet = workbook.CreateSheet(table.TableName);
                    IRow header = sheet.CreateRow(0);
                    for (int col = 0; col < table.Columns.Count; col++)
                        header.CreateCell(col).SetCellValue(table.Columns[col].ColumnName);
                    for (int row = 0; row < table.Rows.Count; row++)
                    {
                        IRow sheetRow = sheet.CreateRow(row + 1);
                        for (int col = 0; col < table.Columns.Count; col++)
                            sheetRow.CreateCell(col).SetCellValue(Convert.ToString(table.Rows[row][col]));
                    }
                }
                using (var stream = new FileStream(excelFilename, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(stream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
