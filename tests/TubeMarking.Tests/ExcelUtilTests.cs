/*
 * Tests ExcelUtil against workbooks written on the fly with NPOI in both .xlsx and .xls formats.
 * It covers Import with column and row caps, the full sizes Import reports, empty and numeric
 * cells, and GetSheets on a real workbook and on plain text.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Utils;
using Xunit;

namespace TubeMarking.Tests
{
    public class ExcelUtilTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test, because xUnit builds a new class instance per test and
        /// calls Dispose afterwards, which deletes the folder and its contents.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "TubeMarkingTests", Guid.NewGuid().ToString());

        public ExcelUtilTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteWorkbook(IWorkbook workbook, string fileName)
        {
            // Sheet 0 is a decoy; sheet 1 holds 6 columns and 3 rows, with B2 left empty and a number in A3.
            workbook.CreateSheet("First").CreateRow(0).CreateCell(0).SetCellValue("decoy");
            ISheet sheet = workbook.CreateSheet("Data");
            for (int r = 0; r < 3; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < 6; c++)
                {
                    // B2 gets no cell at all, so the test can check how Import fills a missing
                    // cell.
                    if (r == 1 && c == 1)
                    {
                        continue;
                    }
                    row.CreateCell(c).SetCellValue("R" + r + "C" + c);
                }
            }
            // Replaces A3's text with a number, so Import must turn a numeric cell into text.
            sheet.GetRow(2).GetCell(0).SetCellValue(42);
            string path = Path.Combine(_dir, fileName);
            using (FileStream stream = File.Create(path))
            {
                workbook.Write(stream);
            }
            workbook.Close();
            return path;
        }

        [Theory]
        [InlineData("book.xlsx")]
        [InlineData("book.xls")]
        public void Import_CapsColumnsAndRows_AndGivesTheTrueCounts(string fileName)
        {
            IWorkbook workbook = fileName.EndsWith(".xlsx") ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            string path = WriteWorkbook(workbook, fileName);

            int columns, rows;
            // Reads sheet 1 capped at 4 columns and 2 rows; the out values still report the
            // sheet's full 6 columns and 3 rows.
            DataTable table = ExcelUtil.Import(path, 1, 4, 2, out columns, out rows);

            Assert.Equal(6, columns);
            Assert.Equal(3, rows);
            // Columns are named by spreadsheet letters rather than taken from the first row, which
            // is why R0C3 shows up as data in row 0.
            Assert.Equal(new[] { "A", "B", "C", "D" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
            Assert.Equal(4, table.Columns.Count);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("R0C3", table.Rows[0][3]);
            // The missing B2 cell reads back as an empty string.
            Assert.Equal(string.Empty, table.Rows[1][1]);

            // Caps larger than the sheet return all of it, and the number in A3 comes back as the
            // string "42".
            DataTable all = ExcelUtil.Import(path, 1, 10, 5000, out columns, out rows);
            Assert.Equal("42", all.Rows[2][0]);
            Assert.Equal(new[] { "First", "Data" }, ExcelUtil.GetSheets(path));
        }

        [Fact]
        public void GetSheets_ReturnsNullForAFileThatIsNotAWorkbook()
        {
            string path = Path.Combine(_dir, "notes.xlsx");
            File.WriteAllText(path, "not a workbook");

            Assert.Null(ExcelUtil.GetSheets(path));
        }
    }
}
