/*
 * Writes workbooks through ExcelTool to temporary files, reads them back with NPOI or
 * ExcelToDataTable, and checks values, styles and the returned tuples. Each test uses its own
 * GUID-named file and deletes it at the end, so runs don't collide. The overwrite flag of ExcelExp
 * and the header flag of ExcelToDataTable are each tried both ways.
 */
using System.Data;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using static BRINEZA.Unility.ExcelTool;

namespace BRINEZA.Unility.Tests
{
    public class ExcelToolTests
    {
        private readonly ExcelTool tool = new ExcelTool();

        private static string TempFile(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext);

        [Fact]
        public void ExcelExp_WritesStyledRowsAndCoversOnlyWhenAsked()
        {
            // The title's tuple gives first row, last row, first column and last column, so it
            // spans A1:C1; the second row mixes int, bool and decimal values.
            var rows = new List<ExcelData>
            {
                new ExcelData { RowHeight = 20, CellDetails = new List<ExcelData.cellDetails>
                {
                    new ExcelData.cellDetails { CellIndex = 0, Value = "Title", CellRangeAddress = Tuple.Create(0, 0, 0, 2), BackColor = Tuple.Create((byte)255, (byte)200, (byte)0) },
                } },
                new ExcelData { RowHeight = 20, CellDetails = new List<ExcelData.cellDetails>
                {
                    new ExcelData.cellDetails { CellIndex = 0, Value = 42 },
                    new ExcelData.cellDetails { CellIndex = 1, Value = true },
                    new ExcelData.cellDetails { CellIndex = 2, Value = 1.5m },
                } },
            };
            var path = TempFile(".xlsx");

            Assert.True(tool.ExcelExp("Sheet", path, false, rows).Item1);
            using (var stream = File.OpenRead(path))
            {
                var sheet = new XSSFWorkbook(stream).GetSheet("Sheet");
                Assert.Equal("A1:C1", sheet.GetMergedRegion(0).FormatAsString());
                var title = sheet.GetRow(0).GetCell(0);
                Assert.Equal("Title", title.StringCellValue);
                Assert.Equal(new byte[] { 255, 200, 0 }, ((XSSFColor)title.CellStyle.FillForegroundColorColor).RGB);
                // NPOI reports row height in twentieths of a point, so RowHeight 20 reads back as
                // 400.
                Assert.Equal(400, sheet.GetRow(0).Height);
                Assert.Equal(42, sheet.GetRow(1).GetCell(0).NumericCellValue);
                Assert.True(sheet.GetRow(1).GetCell(1).BooleanCellValue);
                Assert.Equal(1.5, sheet.GetRow(1).GetCell(2).NumericCellValue);
            }

            // With the overwrite flag false, an existing file is refused and the failure message
            // comes back in the tuple.
            Assert.Equal((false, "导出失败：路径下存在相同文件"), tool.ExcelExp("Sheet", path, false, rows.Take(1).ToList()));
            // With the flag true, the same path is accepted and the new sheet joins the existing
            // workbook.
            Assert.True(tool.ExcelExp("Other", path, true, rows.Take(1).ToList()).Item1);
            using (var stream = File.OpenRead(path))
            {
                Assert.NotNull(new XSSFWorkbook(stream).GetSheet("Other"));
            }
            File.Delete(path);
        }

        [Fact]
        public void DataTableToExcelExp_IsReadBackWithAndWithoutTheHeaderRow()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            table.Rows.Add("a", "1");
            // An empty string cell reads back as a single space.
            table.Rows.Add("b", "");
            var path = TempFile(".xlsx");

            Assert.True(tool.DataTableToExcelExp("Data", path, false, table).Item1);

            var named = ExcelToDataTable(path, true);
            Assert.Equal(new[] { "Name", "Value" }, named.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "a|1", "b| " }, named.Rows.Cast<DataRow>().Select(r => $"{r[0]}|{r[1]}"));

            // Without the header flag, columns get generated 1-based names and the header row
            // becomes the first data row.
            var plain = ExcelToDataTable(path, false);
            Assert.Equal(new[] { "column1", "column2" }, plain.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "Name|Value", "a|1", "b| " }, plain.Rows.Cast<DataRow>().Select(r => $"{r[0]}|{r[1]}"));
            File.Delete(path);

            // A table with no columns and no rows is refused with a failure tuple.
            Assert.Equal((false, "数据表格为空"), tool.DataTableToExcelExp("Data", path, false, new DataTable()));

            // More cells than a workbook has styles.
            var big = new DataTable();
            for (int c = 0; c < 10; c++) { big.Columns.Add("c" + c); }
            // 10 columns × 6,500 rows = 65,000 cells, and the export must still succeed.
            for (int r = 0; r < 6500; r++) { big.Rows.Add(Enumerable.Repeat((object)"x", 10).ToArray()); }
            Assert.Equal((true, "导出成功"), tool.DataTableToExcelExp("Big", path, false, big));
            File.Delete(path);
        }

        [Fact]
        public void ExcelToDataTable_ReadsXlsWithNumbersFormulasBooleansAndBlanks()
        {
            // Column A is empty, and the header of column C is missing.
            var path = TempFile(".xls");
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("S");
            sheet.CreateRow(0).CreateCell(1).SetCellValue("Count");
            sheet.GetRow(0).CreateCell(3).SetCellValue("Note");
            sheet.GetRow(0).CreateCell(4).SetCellValue("Done");
            sheet.CreateRow(1).CreateCell(1).SetCellValue(3.5);
            sheet.GetRow(1).CreateCell(2).SetCellFormula("B2*2");
            sheet.GetRow(1).CreateCell(4).SetCellValue(true);
            // Caches the formula result 7 (3.5 × 2) in the saved file.
            workbook.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
            using (var stream = File.Create(path)) { workbook.Write(stream); }

            var table = ExcelToDataTable(path, true);

            // A missing header takes the generated name of its 1-based position, so A and C become
            // column1 and column3.
            Assert.Equal(new[] { "column1", "Count", "column3", "Note", "Done" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The blank cells in A and D read back as empty strings, and the boolean reads back as
            // True.
            Assert.Equal("|3.5|7||True", string.Join("|", table.Rows[0].ItemArray));
            File.Delete(path);

            // The file was deleted just before, so the read yields null instead of throwing.
            Assert.Null(ExcelToDataTable(path, true));
        }
    }
}
