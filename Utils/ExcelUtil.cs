/*
 * Reads Excel workbooks through NPOI. Import opens the file with read-write sharing, so another
 * process can still be writing to it. It first finds the sheet's real width and height, then
 * copies a clipped block of formatted cell text into a DataTable of string columns named A, B, C
 * and so on. GetSheets lists the sheet names a caller can pick sheetIndex from, and returns null
 * on error. Exceptions from Import reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;

namespace Utils
{
    /// <summary>
    /// 读取 Excel（.xls 与 .xlsx）。
    /// </summary>
    public static class ExcelUtil
    {
        /// <summary>
        /// 读入第 sheetIndex 个工作表的前 maxColumnCount 列、前 maxRowCount 行，列名为 A、B、C…，
        /// 单元格取其显示文字；actualColumnCount 与 actualRowCount 给出工作表真实的列数与行数。
        /// </summary>
        public static DataTable Import(string fileName, int sheetIndex, int maxColumnCount, int maxRowCount, out int actualColumnCount, out int actualRowCount)
        {
            actualColumnCount = 0;
            actualRowCount = 0;
            using (IWorkbook workbook = OpenWorkbook(fileName))
            {
                ISheet sheet = workbook.GetSheetAt(sheetIndex);
                // The widest row sets the column count; LastCellNum is one past the last cell
                // index, so a row with cells up to C gives 3. Missing rows are skipped.
                for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
                {
                    IRow row = sheet.GetRow(i);
                    if (row != null && row.LastCellNum > actualColumnCount)
                    {
                        actualColumnCount = row.LastCellNum;
                    }
                }
                // Counts up to the last used row, including empty gaps: rows 0 and 4 used gives 5;
                // a sheet with no physical rows gives 0.
                actualRowCount = sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1;

                DataTable table = new DataTable(sheet.SheetName);
                // Clipped to the caller's limit: 10 real columns with a limit of 6 gives columns A
                // to F.
                int columnCount = Math.Min(actualColumnCount, maxColumnCount);
                for (int c = 0; c < columnCount; c++)
                {
                    table.Columns.Add(GetColumnName(c), typeof(string));
                }
                DataFormatter formatter = new DataFormatter();
                // With the evaluator, formula cells show their computed result instead of the
                // formula text.
                IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
                int rowCount = Math.Min(actualRowCount, maxRowCount);
                // Starts at row 0 whatever FirstRowNum is, so leading missing rows become rows of
                // empty strings.
                for (int r = 0; r < rowCount; r++)
                {
                    IRow row = sheet.GetRow(r);
                    DataRow dataRow = table.NewRow();
                    for (int c = 0; c < columnCount; c++)
                    {
                        ICell cell = row == null ? null : row.GetCell(c);
                        // Missing cells become empty strings, so every DataRow has a value in
                        // every column.
                        dataRow[c] = cell == null ? string.Empty : formatter.FormatCellValue(cell, evaluator);
                    }
                    table.Rows.Add(dataRow);
                }
                return table;
            }
        }

        /// <summary>
        /// 按顺序返回工作表名称，出错时返回 null。
        /// </summary>
        public static List<string> GetSheets(string fileName)
        {
            try
            {
                using (IWorkbook workbook = OpenWorkbook(fileName))
                {
                    List<string> sheets = new List<string>();
                    for (int i = 0; i < workbook.NumberOfSheets; i++)
                    {
                        sheets.Add(workbook.GetSheetName(i));
                    }
                    return sheets;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, fileName);
                return null;
            }
        }

        private static IWorkbook OpenWorkbook(string fileName)
        {
            // The stream is closed once the workbook has been created from it.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return WorkbookFactory.Create(stream);
            }
        }

        /// <summary>
        /// 0 -> A，25 -> Z，26 -> AA。
        /// </summary>
        private static string GetColumnName(int index)
        {
            string name = string.Empty;
            // Shifted to 1-based so the loop counts in base 26 with no zero digit. For index 27,
            // 28 gives remainder 1 (B), then 1 gives remainder 0 (A), so the result is AB.
            index++;
            while (index > 0)
            {
                int remainder = (index - 1) % 26;
                name = (char)('A' + remainder) + name;
                index = (index - 1) / 26;
            }
            return name;
        }
    }
}
