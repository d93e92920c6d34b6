/*
 * Writes lists of row and cell descriptions into a new .xlsx sheet with shared cell styles, and
 * reads the first sheet of an .xls or .xlsx file back into a DataTable. It also offers statistics
 * and curve-fitting helpers. An export can chain DataGridViewToDataTable into DataTableToExcelExp,
 * which builds ExcelData rows (a header row from column names, then one row per record) and passes
 * them to ExcelExp. ExcelExp writes the file and reports the outcome as a (bool, message) pair
 * instead of throwing, while ExcelToDataTable logs failures and returns null. The fitting methods
 * funnel into Polyfit, which builds the normal-equation matrix with Get_Array, Cal_sum and
 * Cal_multi and solves it with Cal_Guass and Get_Value; Linear, TowTimesCurve, LOGEST, PowEST and
 * IndexEST transform inputs or outputs around it. The class has no fields, so each method works
 * only on its arguments.
 */
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections;
using System.Data;
using NPOI.SS.Util;
using NPOI.HSSF.UserModel;
using System.Windows.Forms;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace BRINEZA.Unility
{
    /// <summary>
    /// Excel工具
    /// </summary>
    public class ExcelTool
    {
        /// <summary>
        /// Excel导出
        /// </summary>
        /// <param name="formName">窗口名</param>
        /// <param name="createPath">创建Excel路径</param>
        /// <param name="cover">覆盖</param>
        /// <param name="excelDatas">数据(集合[数据行:(行高,集合[数据格:(索引,值,是否合并单元格,合并参数,横向内容居中,背景颜色)...])...]) </param>
        /// <returns>item1:是否导出成功 item2:成功/失败信息</returns>
        public (bool, string) ExcelExp(string formName, string createPath, bool cover, List<ExcelData> excelDatas)
        {
            // Every exception below is caught at the end and turned into a (false, message)
            // result, so callers must check the tuple instead of relying on exceptions. This
            // covers a null cell Value, which fails on GetType, and a path that cannot be written.
            try
            {
                // A file is written only when none exists yet; an existing file goes to the else
                // branch, where cover decides between deleting it and failing.
                if (!File.Exists(createPath))
                {
                    IWorkbook workbook = new XSSFWorkbook();
                    ISheet sheet = workbook.CreateSheet(formName);
                    // The cache lives only for this call and is keyed by every formatting field of
                    // a cell. BackColor is a System.Tuple, which compares by its components, so
                    // two cells with the same RGB share one style even when they hold different
                    // Tuple instances.
                    var styles = new Dictionary<(bool, bool, double, string, bool, bool, Tuple<byte, byte, byte>), ICellStyle>();
                    #region 根据行列数组插入数据至Excel
                    for (int i = 0; i < excelDatas.Count; i++)
                    {
                        // The row index equals the position in excelDatas, so list order is sheet
                        // order starting at row 0, with no gaps.
                        IRow rows = sheet.CreateRow(i);
                        // RowHeight already holds the value multiplied by 20 in its setter, which
                        // is the twip unit (1/20 point) that IRow.Height takes; a height set as 30
                        // arrives here as 600.
                        rows.Height = excelDatas[i].RowHeight;
                        for (int f = 0; f < excelDatas[i].CellDetails.Count; f++)
                        {
                            // The runtime type name of Value picks the cell setter, and therefore
                            // whether Excel sees text, a date, a boolean or a number.
                            switch (excelDatas[i].CellDetails[f].Value.GetType().FullName)
                            {
                                case "System.String":
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue(excelDatas[i].CellDetails[f].Value.ToString());
                                    break;
                                case "System.DateTime":
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue((DateTime)excelDatas[i].CellDetails[f].Value);
                                    break;
                                case "System.Boolean":
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue((bool)excelDatas[i].CellDetails[f].Value);
                                    break;
                                case "System.Int16":
                                case "System.Int32":
                                case "System.Int64":
                                case "System.Byte":
                                    // Integral types are widened to double because Excel stores
                                    // every number as a double; a long above 2^53 loses precision
                                    // here.
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue(Convert.ToDouble(excelDatas[i].CellDetails[f].Value));
                                    break;
                                case "System.Decimal":
                                case "System.Double":
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue(Convert.ToDouble(excelDatas[i].CellDetails[f].Value));
                                    break;
                                // DBNull and any type not listed, such as float or a custom
                                // object, become an empty text cell instead of failing the export.
                                case "System.DBNull":
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue("");
                                    break;
                                default:
                                    rows.CreateCell(excelDatas[i].CellDetails[f].CellIndex).SetCellValue("");
                                    break;
                            }
                            //创建样式(格式相同的单元格共用一个样式与字体，免得超出工作簿的样式上限)
                            var styleKey = (excelDatas[i].CellDetails[f].HorizontalAlignmentCenter, excelDatas[i].CellDetails[f].VerticalAlignmentCenter, excelDatas[i].CellDetails[f].FontHeightInPoints, excelDatas[i].CellDetails[f].FontName, excelDatas[i].CellDetails[f].Bold, excelDatas[i].CellDetails[f].WrapText, excelDatas[i].CellDetails[f].BackColor);
                            // A new style is built only the first time a formatting combination
                            // appears; later cells with the same key skip straight to assigning
                            // the cached style.
                            if (!styles.TryGetValue(styleKey, out ICellStyle style))
                            {
                                style = workbook.CreateCellStyle();

                                //是否横向居中
                                if (excelDatas[i].CellDetails[f].HorizontalAlignmentCenter)
                                {
                                    style.Alignment = HorizontalAlignment.Center;
                                }

                                //是否垂直居中
                                if (excelDatas[i].CellDetails[f].VerticalAlignmentCenter)
                                {
                                    style.VerticalAlignment = VerticalAlignment.Center;
                                }

                                //设置单元格边框样式
                                short borderColor = 22;
                                // Every style gets a thin border on all four sides in the same
                                // color index, which is why borders are not part of the cache key.
                                BorderStyle borderStyle = BorderStyle.Thin; // 定义边框样式
                                style.BorderTop = borderStyle;
                                style.TopBorderColor = borderColor;
                                style.BorderBottom = borderStyle;
                                style.BottomBorderColor = borderColor;

                                style.BorderLeft = borderStyle;
                                style.LeftBorderColor = borderColor;

                                style.BorderRight = borderStyle;
                                style.RightBorderColor = borderColor;

                                //创建字体样式（传参）
                                IFont font = workbook.CreateFont();
                                // The font is built from the same fields that make up the key, so
                                // one cached style with its font can serve every cell that shares
                                // them.
                                font.FontHeightInPoints = excelDatas[i].CellDetails[f].FontHeightInPoints;//字体大小
                                font.FontName = excelDatas[i].CellDetails[f].FontName;//字体
                                font.IsBold = excelDatas[i].CellDetails[f].Bold;//粗体
                                style.SetFont(font);

                                //设置文本换行
                                style.WrapText = excelDatas[i].CellDetails[f].WrapText;


                                //判断是否输入背景颜色参数
                                if (excelDatas[i].CellDetails[f].BackColor != null)
                                {
                                    //设置样式
                                    style.FillForegroundColor = 0;
                                    // A solid fill pattern is needed for the foreground color to
                                    // show as the cell background. The RGB is then written through
                                    // the XSSFColor object, a cast that holds because this method
                                    // always creates an XSSFWorkbook.
                                    style.FillPattern = FillPattern.SolidForeground;//样式裁剪
                                                                                    //设置背景色
                                    ((XSSFColor)style.FillForegroundColorColor).SetRgb(new byte[] { excelDatas[i].CellDetails[f].BackColor.Item1, excelDatas[i].CellDetails[f].BackColor.Item2, excelDatas[i].CellDetails[f].BackColor.Item3 });
                                }
                                // The style is added only after it is fully configured; the key
                                // cannot already exist because TryGetValue just failed.
                                styles.Add(styleKey, style);
                            }

                            //设置单元格样式
                            rows.GetCell(excelDatas[i].CellDetails[f].CellIndex).CellStyle = style;


                            //是否跨行，跨列
                            if (excelDatas[i].CellDetails[f].CellRangeAddress != null)
                            {
                                // The tuple order (first row, last row, first column, last column)
                                // matches the CellRangeAddress constructor. Only the cell entry
                                // carrying the tuple adds the merge, and its value stays in that
                                // cell.
                                sheet.AddMergedRegion(new CellRangeAddress(excelDatas[i].CellDetails[f].CellRangeAddress.Item1, excelDatas[i].CellDetails[f].CellRangeAddress.Item2, excelDatas[i].CellDetails[f].CellRangeAddress.Item3, excelDatas[i].CellDetails[f].CellRangeAddress.Item4));
                            }

                            //设置单元格宽度
                            sheet.SetColumnWidth(excelDatas[i].CellDetails[f].CellIndex, excelDatas[i].CellWidth);
                        }
                    }
                    #endregion
                    // This branch runs only when the file was absent, so OpenWrite creates it and
                    // starts from an empty file.
                    using (FileStream stream = File.OpenWrite(createPath))
                    {
                        // The whole workbook is built in memory and written in one call; the using
                        // block disposes the stream afterwards.
                        workbook.Write(stream, false);
                    }

                    return (true, "导出成功");
                }
                else
                {
                    if (cover)
                    {
                        //删除已有文件使导出成功
                        File.Delete(createPath);

                        // The recursive call runs with the file gone, so it takes the create
                        // branch. If the deletion throws, the catch reports the failure instead.
                        return ExcelExp(formName, createPath, cover, excelDatas);
                    }
                    // Without cover, an existing file is left untouched and the call fails with a
                    // message.
                    return (false, "导出失败：路径下存在相同文件");
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message reaches the caller; the stack trace is not logged here.
                return (false, "导出失败：" + ex.Message);
            }
        }

        /// <summary>
        /// DataTable导出Excel(表头默认为列名)
        /// </summary>
        /// <param name="formName">窗口名</param>
        /// <param name="createPath">创建Excel路径</param>
        /// <param name="cover">覆盖</param>
        /// <param name="dataTable">数据表格</param>
        /// <returns>item1:是否导出成功 item2:成功/失败信息</returns>
        public (bool, string) DataTableToExcelExp(string formName, string createPath, bool cover, DataTable dataTable)
        {
            // A null table, or one with columns but no rows, fails before the file system is
            // touched, so an existing file is not deleted even when cover is true.
            if ((dataTable != null) && (dataTable.Rows.Count > 0))
            {
                int rowCount = dataTable.Rows.Count;
                int colCount = dataTable.Columns.Count;
                List<ExcelData> excelDatas = new List<ExcelData>();

                // The header and every data row use height 30, stored as 600 twips by the
                // RowHeight setter. The cells keep all cellDetails defaults, so the whole sheet
                // ends up sharing one cached style.
                ExcelData excelData = new ExcelData();
                excelData.RowHeight = 30;//行高
                excelData.CellDetails = new List<ExcelData.cellDetails>();

                //生成表头(已dataTable中的列名为表头)
                for (int i = 0; i < colCount; i++)
                {
                    ExcelData.cellDetails item = new ExcelData.cellDetails();

                    item.CellIndex = i;
                    // Column names become header text in column order, and CellIndex equals the
                    // column ordinal.
                    item.Value = dataTable.Columns[i].ColumnName;

                    excelData.CellDetails.Add(item);
                }
                excelDatas.Add(excelData);

                //将datatable数据加入Excel生成集合列表
                for (int r = 0; r < rowCount; r++)//行数(无需-1 存储在datatable total行数需下1位)
                {
                    excelData = new ExcelData();
                    excelData.RowHeight = 30;//行高
                    excelData.CellDetails = new List<ExcelData.cellDetails>();

                    for (int c = 0; c < colCount; c++)//列数(无需-1 存储在datatable Ordinal列数从0开始)
                    {
                        ExcelData.cellDetails item = new ExcelData.cellDetails();

                        item.CellIndex = c;
                        // Every value is turned into a string, so numbers and dates land in the
                        // sheet as text cells through the System.String case. DBNull and empty
                        // strings become a single space; for example, a DBNull cell exports as "
                        // ".
                        item.Value = string.IsNullOrEmpty(dataTable.Rows[r][c].ToString()) ? " " : dataTable.Rows[r][c].ToString();

                        excelData.CellDetails.Add(item);
                    }

                    excelDatas.Add(excelData);
                }

                // Overwriting and error handling are left to ExcelExp, and its result is returned
                // unchanged.
                return ExcelExp(formName, createPath, cover, excelDatas);
            }

            return (false, "数据表格为空");
        }

        /// <summary>
        /// DataGridview转换为Datatable
        /// </summary>
        /// <param name="dataGridView">窗体列表</param>
        /// <param name="headlineType">表头样式</param>
        /// <returns>datatable</returns>
        public DataTable DataGridViewToDataTable(DataGridView dataGridView, HeadlineType headlineType)
        {
            //创建DataTable对象
            DataTable dataTable = new DataTable();

            //读取DataGrid各列标题头信息
            for (int i = 0; i < dataGridView.Columns.Count; i++)
            {
                // Column names come from either the grid column's Name or its HeaderText.
                // DataTable requires unique column names, so two grid columns that produce the
                // same name make Columns.Add throw.
                DataColumn dataColumn = null;
                switch (headlineType)
                {
                    case HeadlineType.Name:
                        dataColumn = new DataColumn(dataGridView.Columns[i].Name.ToString());
                        break;
                    case HeadlineType.HeaderText:
                        dataColumn = new DataColumn(dataGridView.Columns[i].HeaderText.ToString());
                        break;
                }
                // Columns are added in grid order, so DataTable ordinal k matches grid column k,
                // which the cell loop below relies on.
                dataTable.Columns.Add(dataColumn);
            }
            //读取datagrid中各单元格中的数据
            for (int j = 0; j < dataGridView.Rows.Count; j++)
            {
                //跳过供用户新增的空白行
                if (dataGridView.Rows[j].IsNewRow) { continue; }
                DataRow dataRow = dataTable.NewRow();
                for (int k = 0; k < dataGridView.Columns.Count; k++)
                {
                    // Convert.ToString turns a null cell value into an empty string. Columns
                    // created by name alone are string-typed, so the table holds only text
                    // whatever the grid cell types were.
                    dataRow[k] = Convert.ToString(dataGridView.Rows[j].Cells[k].Value);
                }
                dataTable.Rows.Add(dataRow);
            }
            // Only column names and cell values are copied; the grid's formatting is not.
            return dataTable;
        }

        /// <summary>
        /// 表头样式
        /// </summary>
        public enum HeadlineType
        {
            /// <summary>
            /// 变量名
            /// </summary>
            Name,
            /// <summary>
            /// 表头名
            /// </summary>
            HeaderText,
        }

        /// <summary>
        /// Excel单条数据
        /// </summary>
        public class ExcelData
        {
            /// <summary>
            /// 列宽
            /// </summary>
            public int CellWidth
            {
                // The width is fixed at 4096 in units of 1/256 of a character width, as
                // SetColumnWidth takes them, which is 16 characters. ExcelExp applies it to every
                // column it writes.
                get
                {
                    return 32 * 128;
                }
            }

            /// <summary>
            /// This field holds the already scaled height and stays 0 until a different value is
            /// set.
            /// </summary>
            private short rowHeight;
            /// <summary>
            /// 行高
            /// </summary>
            public short RowHeight
            {
                // The getter returns the scaled value, not the value that was set: after RowHeight
                // = 30 it reads 600.
                get
                {
                    return rowHeight;
                }
                set
                {
                    // The comparison is against the stored scaled value, so setting 0 on a new
                    // instance changes nothing, and neither does setting exactly the number
                    // currently stored. Setting 30 twice still gives 600, because the second 30
                    // differs from 600 and scales to 600 again.
                    if (!rowHeight.Equals(value))
                    {
                        // value * 20 is computed as int and cast to short, so inputs above 1638
                        // wrap around; for example, 1639 gives -32756.
                        rowHeight = (short)(value * 20);
                    }
                }
            }

            /// <summary>
            /// 单元格
            /// </summary>
            public List<cellDetails> CellDetails { get; set; }

            /// <summary>
            /// 单元格数据
            /// </summary>
            public class cellDetails
            {
                /// <summary>
                /// 单元格索引
                /// </summary>
                public int CellIndex { get; set; }

                /// <summary>
                /// 单元格值
                /// </summary>
                public object Value { get; set; }

                /// <summary>
                /// 横向内容居中
                /// </summary>
                public bool HorizontalAlignmentCenter { get; set; } = true;

                /// <summary>
                /// 垂直内容居中
                /// </summary>
                public bool VerticalAlignmentCenter { get; set; } = true;

                /// <summary>
                /// 字体大小
                /// </summary>
                public double FontHeightInPoints { get; set; } = 12;

                /// <summary>
                /// 粗体
                /// </summary>
                public bool Bold { get; set; } = true;

                /// <summary>
                /// 字体名 宋体
                /// </summary>
                public string FontName { get; set; } = "宋体";

                /// <summary>
                /// 自动换行
                /// </summary>
                public bool WrapText { get; set; } = true;

                /// <summary>
                /// 合并单元格(起始行,结束行,起始列,结束列)
                /// </summary>
                public Tuple<int, int, int, int> CellRangeAddress { get; set; } = null;

                /// <summary>
                /// 单元格背景(R,G,B)
                /// </summary>
                public Tuple<byte, byte, byte> BackColor { get; set; } = null;
            }
        }

        #region 算法

        #region C# Datatable读取Excel

        /// <summary>
        /// 将Excel读取为Datatable数据集
        /// </summary>
        /// <param name="filePath">读取路径</param>
        /// <param name="isColumnName">第一行是否为列名</param>
        /// <returns></returns>
        public static DataTable ExcelToDataTable(string filePath, bool isColumnName)
        {
            // These locals are declared before the try so that the catch can still reach fs.
            DataTable dt = null; // 创建DataTable，用于获取Excel数据
            FileStream fs = null;
            DataColumn column = null;
            DataRow dataRow = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;
            try
            {
                // The reader is chosen by whether the path contains ".xlsx" or ".xls", tested in
                // that order because ".xls" also matches ".xlsx" paths. A match at position 0 does
                // not count. Any other path leaves workbook null, and the method returns null
                // without reading.
                using (fs = File.OpenRead(filePath))
                {
                    //获取文件后缀
                    if (filePath.IndexOf(".xlsx") > 0)
                        // 判断文件后缀，如果是2007版，就用XSSFWorkbook来读取
                        workbook = new XSSFWorkbook(fs);
                    else if (filePath.IndexOf(".xls") > 0)
                        // 如果是老版本，就用HSSFWorkbook来读取
                        workbook = new HSSFWorkbook(fs);

                    // Only the sheet at index 0 is read; other sheets are ignored.
                    if (workbook != null)
                    {
                        // 获取第一个表单
                        sheet = workbook.GetSheetAt(0);
                        // 实例化一个DataTable对象
                        dt = new DataTable();
                        if (sheet != null)
                        {
                            // 获取sheet的最后一行的索引。0到sheet.LastRowNum，所以需要加1，才能取到所有的行
                            int rowCount = sheet.LastRowNum;
                            // A sheet with a single used row has LastRowNum 0, so GetRow(0) is
                            // also checked; an empty sheet yields a table with no columns and no
                            // rows. If later rows exist but row 0 does not, firstRow is null and
                            // the call ends in the catch, returning null.
                            if (rowCount > 0 || sheet.GetRow(0) != null)
                            {
                                // 获取第一行
                                IRow firstRow = sheet.GetRow(0);
                                // 获取一行一共有多少个单元格
                                int cellCount = firstRow.LastCellNum;

                                // 如果第一行是标题列名
                                if (isColumnName)
                                {
                                    // The table width comes from row 0's LastCellNum, which is one
                                    // past its last cell index. Cells of later rows beyond that
                                    // width are not read.
                                    startRow = 1; // 第一行为标题列名,就从第二行开始读取
                                                  // 对第一行的每一个单元格进行循环
                                    for (int i = 0; i < cellCount; i++)
                                    {
                                        // A missing header cell gets a generated 1-based name; for
                                        // example, no cell at index 2 gives "column3", which keeps
                                        // column ordinals aligned with cell indexes. A duplicate
                                        // header name makes Columns.Add throw, so the method
                                        // returns null.
                                        cell = firstRow.GetCell(i); // 获取第i个索引的单元格
                                                                    // 如果单元格不为空
                                        if (cell != null)
                                        {
                                            // 如果这个单元格的值也不为空
                                            if (cell.StringCellValue != null)
                                            {
                                                // 就用这个值来创建一个列
                                                column = new DataColumn(cell.StringCellValue);
                                                // 把这个列添加到DataTable中去
                                                dt.Columns.Add(column);
                                            }
                                        }
                                        else
                                        {
                                            // 没有标题的列也占一列，使列索引与单元格索引一致
                                            dt.Columns.Add(new DataColumn("column" + (i + 1).ToString()));
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a header row, columns are named column1, column2 and
                                    // so on across the width of row 0, and reading starts at row
                                    // 0.
                                    for (int i = 0; i < cellCount; i++)
                                    {
                                        column = new DataColumn("column" + (i + 1).ToString());
                                        dt.Columns.Add(column);
                                    }
                                }

                                // 循环获取行数据,startRow表示行的索引，从0开始的，rowCount表示表格的总行数，是从1开始的
                                for (int i = startRow; i <= rowCount; i++)
                                {
                                    // Rows are read up to LastRowNum inclusive. Missing rows are
                                    // skipped, so blank lines in the sheet produce no empty
                                    // DataRows.
                                    row = sheet.GetRow(i); // 获取第i索引的行
                                                           // 如果行为空
                                    if (row == null)
                                        continue;
                                    // 创建数据行
                                    dataRow = dt.NewRow();
                                    // 循环当前行，从行开始到行结束，i表示行开始，cellCount表示行结束
                                    for (int j = row.FirstCellNum; j < cellCount; j++)
                                    {
                                        // Cells before the row's FirstCellNum are never assigned
                                        // and stay DBNull, while missing cells inside the read
                                        // span become "".
                                        cell = row.GetCell(j); // 获取第j索引的单元格
                                                               // 如果单元格为空
                                        if (cell == null)
                                        {
                                            dataRow[j] = "";
                                            continue;
                                        }
                                        // 如果单元格不为空，获取单元格的类型，给不同的类型赋值
                                        // 判断单元格的类型
                                        // 公式单元格按其缓存的计算结果的类型取值
                                        switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
                                        {
                                            case CellType.Blank:
                                                dataRow[j] = "";//如果是空白的单元格，就赋值为空
                                                break;
                                            case CellType.Numeric:
                                                //是数值类型，而且是时间日期类型的
                                                short format = cell.CellStyle.DataFormat;
                                                // Only these format indices are treated as dates and
                                                // read as DateTime. A date shown with any other
                                                // format comes back as its stored double.
                                                if (format == 14 || format == 31 || format == 57 || format == 58)
                                                    dataRow[j] = cell.DateCellValue;
                                                //数值类型，这个是Excel中存储的数据，读取进来就是Double
                                                else
                                                    dataRow[j] = cell.NumericCellValue;
                                                break;
                                            case CellType.String:
                                                //字符类型
                                                dataRow[j] = cell.StringCellValue;
                                                break;
                                            // Error cells and any other type fall through the
                                            // switch and leave that column DBNull.
                                            case CellType.Boolean:
                                                dataRow[j] = cell.BooleanCellValue;
                                                break;
                                        }
                                    }
                                    //把创建好的数据行添加到DataTable中
                                    dt.Rows.Add(dataRow);
                                }
                            }
                        }
                    }
                }
                // The result is null when the path's extension was not recognised, and a table
                // with no columns when the sheet is empty.
                return dt;
            }
            catch (Exception ex)
            {
                // The full exception text is logged, and the failure becomes a null result, so
                // callers must check for null.
                BRINEZA.Log.LogHelper.Error("读取Excel异常:" + ex.ToString());
                if (fs != null)
                {
                    // When an exception leaves the using block, the stream has already been
                    // disposed; closing it again has no further effect.
                    fs.Close();
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// 均方根（RMS）求法
        /// 全称：Root Mean Square
        /// 公式：y=sqrt((x1^2+x2^2+...+xn^2)/n)
        /// 说明：在一些图像处理算法中会用到均方根，均方根其实就是反映了数据离散程度的一个量
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static double RootMeanSquare(double[] arr)
        {
            // The squares are summed and divided by the count before the root is taken: [3,4]
            // gives sqrt((9+16)/2) ≈ 3.5355. An empty array gives 0/0, which is NaN.
            double sumdata = 0.0;
            foreach (double dbdata in arr)
            {
                sumdata += dbdata * dbdata;
            }
            return Math.Sqrt(sumdata / arr.Length);
        }

        /// <summary>
        /// 调和平均数值（HAR）求法
        /// 公式：1/X=(1/N)*1/xi
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static double HarmonicMean(double[] arr)
        {
            double sumdata = 0.0;
            foreach (double dbdata in arr)
            {
                // A zero element adds positive infinity to the sum, which makes the result 0. For
                // example, [1,2,4] gives 3/(1+0.5+0.25) ≈ 1.714. An empty array gives NaN.
                sumdata += 1.0 / dbdata;
            }
            return arr.Length / sumdata;
        }

        /// <summary>
        /// 几何平均数值（GEO）求法
        /// 公式：n√x1×x2×…×xn
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static double GeometricMean(double[] arr)
        {
            double summulti = 1.0;
            foreach (double dbdata in arr)
            {
                // Each element is raised to 1/n before multiplying, which keeps the running
                // product near the size of the result instead of forming the full product first:
                // [2,8] gives √2·√8 = 4. An empty array returns 1, and with two or more elements
                // any negative one gives NaN.
                summulti *= Math.Pow(dbdata, 1.0 / arr.Length);
            }
            return summulti;
        }

        /// <summary>
        /// 算数平均值
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static double ArithmeticMean(double[] arr)
        {
            double sumdata = 0.0;
            foreach (double dbdata in arr)
            {
                sumdata += dbdata;
            }
            // Unlike the other means, the result is rounded to two decimals: [1,2,2] gives 1.67.
            // An empty array gives NaN.
            return Math.Round(sumdata / arr.Length, 2);
        }

        /// <summary>
        /// 获取所有数据的中位数
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static double Median(double[] arr)
        {
            double[] sortedPollData = new double[arr.Length];
            // The copy leaves the caller's array unsorted. The nested loop then orders the copy
            // ascending by swapping each later, smaller value into position i.
            arr.CopyTo(sortedPollData, 0);
            double temp;
            for (int i = 0; i < sortedPollData.Length; i++)
            {
                for (int j = i; j < sortedPollData.Length; j++)
                {
                    if (sortedPollData[i] > sortedPollData[j])
                    {
                        temp = sortedPollData[i];
                        sortedPollData[i] = sortedPollData[j];
                        sortedPollData[j] = temp;
                    }
                }
            }
            // An odd length takes the middle element, and an even length averages the two middle
            // ones: [5,1,3,2] sorts to [1,2,3,5] and gives 2.5. An empty array reaches the even
            // branch and indexes -1, which throws.
            if (sortedPollData.Length % 2 != 0)
            {
                return sortedPollData[arr.Length / 2];
            }
            else
            {
                return (sortedPollData[(sortedPollData.Length / 2) - 1] + sortedPollData[(sortedPollData.Length / 2)]) / 2;
            }
        }

        /// <summary>  
        /// 百分位数
        /// 百分位数是将一组数据从小到大排序，并计算相应的累计百分位，则某一百分位所对应数据的值就称为这一百分位的百分位数
        /// 百分位数是用于衡量总体（一般指大样本）中各单位标志值在水平方向上的位置的一种综合指标
        /// 
        /// 计算步骤：
        /// step1：确定位数排序。将数据按照从小到大的顺序排序，并确定样本容量n的大小及要计算的百分位数p的大小
        /// step2：计算百分位数的位置（index）。百分位数的位置是通过百分比乘以数据个数(样本容量n)来确定的，例如要计算20%的百分位数就是求p=0.2时候的结尾，那么20%的百分位数的位置就是p(n-1)
        /// step3：计算百分位数值。当计算出的index为整数，若是第p个位置上的数值表示第p百分位数；若计算出的index不是整数时，对相邻整数位置上的观察值进行插值，用内插法求出相应的百分位数，通过内插法求得的百分位数称为线性百分位数(实际上就是求这个p乘以n-1对应的实际p的大小然后从小往大count这个p出现的数值即为百分位数)
        /// 
        /// 例子：
        /// 有一组数据: 51、39、46、38、29、48、40、53、56、55，要求计算20%和60%的百分位数
        /// 20%所在的位置：p=0.2,n=10（按照从小到大一共10个数，所以这儿n=10）,根据公式可以得到位置应该是:1.8
        /// 位置表示为1.8，表示位于第1个数和第2个数之间约0.8的位置，因此所求处20%处的数值约为29+(38-29)*0.8=36.2
        /// </summary>
        /// <param name="p"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        public static double PERCENTILE(ArrayList array, double p)
        {
            // The caller's ArrayList is sorted in place. Its elements must be mutually comparable,
            // for example all double, or Sort throws.
            array.Sort();//将数组进行从小到大排序
            double i = (array.Count - 1) * p;//按照插值计算公式确定排序等级（即序号i,从小到大递增）
            // The position is split into integer and fractional parts through its
            // invariant-culture text with 15 decimals, so the separator searched for is always
            // '.'.
            string iStr = i.ToString("F15", System.Globalization.CultureInfo.InvariantCulture);//转为字符串
            int indexI = iStr.LastIndexOf(".");//查找小数点的位置
            int intI = int.Parse(iStr.Substring(0, indexI));//分离整数部分
            string mantissaStr = "0." + iStr.Substring(indexI + 1, iStr.Length - indexI - 1);
            double mantissa = double.Parse(mantissaStr, System.Globalization.CultureInfo.InvariantCulture);//得到序号的尾数部分
            // Elements are read back through ToString and double.Parse, which both use the current
            // culture.
            double beforeValue = double.Parse(array[intI].ToString());//得到插值基础数值
            // When the position is a whole number, no neighbour is read, which keeps p = 1 from
            // indexing past the end. With [10,20,30,40,50] and p = 0.3, the position is 1.2, so
            // the result is 0.8·20 + 0.2·30 = 22. With p = 0.25, the position is exactly 1 and the
            // result is 20.
            double afterValue = mantissa == 0 ? beforeValue : double.Parse(array[intI + 1].ToString());//序号为整数时无需后一个数
            double num = (1 - mantissa) * beforeValue + mantissa * afterValue;//根据公式计算插入值
            // The result is rounded to four decimals.
            return Math.Round(num, 4);
        }

        /// <summary>
        /// 自然对数
        /// y = ln(d)，结果保留6位小数
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static double LN(double d)
        {
            // ln(0) is negative infinity and the log of a negative number is NaN; neither case
            // throws.
            return Math.Round(Math.Log(d), 6);
        }

        /// <summary>
        /// 线性回归 计算斜率
        /// 最小二乘法：Y=a+bx，其中Y=因变量、x=自变量、a、b是常数
        /// 公式 b = ∑(𝑦𝑖−y平均)(𝑥𝑖−x平均)/(∑(𝑥𝑖−𝑥平均)^2) 
        /// </summary>
        /// <param name="yArray"></param>
        /// <param name="xArray"></param>
        /// <returns></returns>
        public static double SLOPE(double[] yArray, double[] xArray)
        {
            // With equal lengths, newCount equals that length and skipElements is 0, so every pair
            // is used.
            var newCount = (yArray.Length + xArray.Length) / 2;
            var skipElements = yArray.Length - newCount;
            var ysubset = yArray.Skip(skipElements).Take(newCount);
            var xsubset = xArray.Skip(skipElements).Take(newCount);
            var data = xsubset.Zip(ysubset, (x, y) => new { x, y });
            var xbar = xsubset.Average();
            var ybar = ysubset.Average();
            // This is the least-squares slope. For x=[1,2,3] and y=[2,4,6], the means are 2 and 4,
            // the numerator is (-1)(-2)+0+(1)(2)=4 and the denominator is 1+0+1=2, giving a slope
            // of 2. If all x are equal, the denominator is 0 and the result is infinity or NaN;
            // empty input makes Average throw.
            var slope = data.Sum(xy => (xy.x - xbar) * (xy.y - ybar)) / 

                xsubset.Sum(x => (x - xbar) * (x - xbar));

            return slope;
            

        }

        /// <summary>
        /// 截距
        /// </summary>
        /// <param name="yArray"></param>
        /// <param name="xArray"></param>
        /// <returns></returns>
        public static double INTERCEPT(double[] yArray, double[] xArray)
        {
            // The arguments are validated up front, so unlike SLOPE, mismatched or single-element
            // arrays throw instead of being trimmed.
            if (xArray == null)
                throw new ArgumentNullException("xArray");
            if (yArray == null)
                throw new ArgumentNullException("yArray");
            if (xArray.Length != yArray.Length)
                throw new ArgumentException("Array Length Mismatch");
            if (xArray.Length < 2)
                throw new ArgumentException("Arrays too short.");
            
            double n = xArray.Length;
            
            double sumOfXY = 0.0;
            double sumOfX = 0.0;
            double sumOfY = 0.0;
            double sumOfXSq = 0.0;
            double slope;
            double intercept;

            // A single pass collects Σxy, Σx, Σy and Σx², which is all the closed-form slope and
            // intercept need.
            for (int i = 0; i < xArray.Length; i++)
            {
                sumOfXY += xArray[i] * yArray[i];
                sumOfX += xArray[i];
                sumOfY += yArray[i];
                sumOfXSq += xArray[i] * xArray[i];
            }
            //Slope is calculated by this formula:
            //(sumOfXY) -  (sumOfX * sumOfY) / (sumOfXSq -sumOfX^2)/n
            slope = Math.Round((sumOfXY - sumOfX * sumOfY / n) / (sumOfXSq - sumOfX * sumOfX / n), 6);
            //Intercept is calculated by this formula:
            //y = intercept + slope * x(where y = sumOfY the total sum of our y values)
            intercept = Math.Round((sumOfY - slope * sumOfX) / n, 6);

            // For x=[1,2,3] and y=[3,5,7], the sums are Σxy=34, Σx=6, Σy=15 and Σx²=14. The slope
            // is (34−30)/(14−12)=2 and the intercept is (15−12)/3=1. The slope is rounded to six
            // decimals before it enters the intercept, so that rounding carries into the result.
            // Identical x values make the slope's denominator 0.
            return intercept;
        }

        /// <summary>
        /// 基本指数函数
        /// y = e^d 定义域为全体实数，值域为非负实数（不包含0）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double EXP(double value)
        {
            // The result is rounded to six decimals; large inputs overflow to positive infinity
            // instead of throwing.
            return Math.Round(Math.Exp(value), 6);
        }

        /// <summary>
        /// 多项式回归
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static double[] Polyfit(double[] y, double[] x, int order)
        {
            // The matrix has order + 1 unknowns, one for each power of x from 0 up to order.
            double[,] guass = Get_Array(y, x, order);//原式的系数矩阵初始化
            double[] output = Cal_Guass(guass, order + 1);//高斯矩阵求解

            // Coefficients are ordered from the constant term upward, with output[k] multiplying
            // x^k, because row j and column k of the matrix hold Σx^(j+k). The array is null when
            // Get_Value rejects the eliminated matrix.
            return output;
        }

        /// <summary>
        /// 一元多项式回归
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double[] Linear(double[] y, double[] x)
        {
            // The result is [a, b] for y = a + b·x; for example, x=[1,2,3] and y=[3,5,7] give [1,
            // 2].
            var poly = Polyfit(y, x, 1);

            return poly;
        }

        /// <summary>
        /// y = bx
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double[] LinearInterceptZero(double[] y, double[] x)
        {
            double denominator = 0;
            double numerator = 0;

            for (int i = 0; i < x.Length; i++)
            {
                denominator += x[i] * x[i];
                numerator += x[i] * y[i];
            }
            if (denominator == 0)
            {
                throw new Exception("除数不为0！");
            }
            // The fit is forced through the origin with b = Σxy/Σx²: x=[1,2] and y=[2,4] give 10/5
            // = 2. Empty or all-zero x throws above.
            return new double[] { numerator / denominator };
        }

        /// <summary>
        /// 二元方程拟合
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double[] TowTimesCurve(double[] y, double[] x)
        {
            // The result is [c0, c1, c2] for y = c0 + c1·x + c2·x².
            double[] poly = Polyfit(y, x, 2);

            return poly;
        }

        /// <summary>
        /// 对数曲线拟合
        /// </summary>
        /// <param name="x">参数自变量</param>
        /// <param name="y">因变量</param>
        /// <returns></returns>
        public static double[] LOGEST(double[] y, double[] x)
        {
            double[] xlnNum = new double[x.Length];
            
            for (int i = 0; i < x.Length; i++)
            {
                // Every x is checked before the fit, so a zero or negative value throws before any
                // log is taken.
                if (x[i] == 0 || x[i] < 0)
                {
                    throw new Exception("正对非正数取对数！");
                }
                xlnNum[i] = Math.Log(x[i]);
            }

            // y is fitted against ln x, so the result is [a, b] for y = a + b·ln x.
            return Linear(y, xlnNum);
        }

        /// <summary>
        /// 幂函数曲线拟合
        /// </summary>
        /// <param name="x">参数自变量</param>
        /// <param name="y">因变量</param>
        /// <returns></returns>
        public static double[] PowEST(double[] y, double[] x)
        {
            //y=b*x^m→ln(y)=ln(b)+mln(x)
            double[] xlnNum = new double[x.Length];
            double[] ylnNum = new double[y.Length];

            double[] k;
            for (int i = 0; i < x.Length; i++)  //对参数进行取对数
            {
                // These values are not checked: a zero x or y gives a log of negative infinity and
                // a negative one gives NaN, and these flow into the fit.
                xlnNum[i] = Math.Log(x[i]);  //求x的对数
                ylnNum[i] = Math.Log(y[i]);  //求y的对数
            }

            k = Linear(ylnNum, xlnNum);  //一元拟合
            // Linear returns [ln b, m], and only the first entry is turned back with exp. For
            // example, x=[1,2] and y=[2,16] give [2, 3] for y = 2·x³.
            k[0] = Math.Exp(k[0]);  //求b

            return k;
        }

        /// <summary>
        /// 指数函数曲线拟合
        /// </summary>
        /// <param name="x">参数自变量</param>
        /// <param name="y">因变量</param>
        /// <returns></returns>
        public static double[] IndexEST(double[] y, double[] x)
        {
            //y=b*e^(m*x)___→___ln(y)=m*x+ln(b)
            double[] ylnNum = new double[y.Length];
            double[] k;
            for (int i = 0; i < y.Length; i++)
            {
                // A zero y gives a log of negative infinity and a negative y gives NaN; both pass
                // into the fit unchecked.
                ylnNum[i] = Math.Log(y[i]);  //取底为e的对数
            }
            k = Linear(ylnNum, x);
            // The result is [b, m] for y = b·e^(m·x); for example, x=[0,1] and y=[1, e²] give [1,
            // 2].
            k[0] = Math.Exp(k[0]);  //求b

            return k;
        }

        /// <summary>
        /// 样本相关系数的平方（判定系数）
        /// </summary>
        /// <param name="dataA"></param>
        /// <param name="dataB"></param>
        /// <returns></returns>
        public static double PEARSON(IEnumerable<double> dataA, IEnumerable<double> dataB)
        {
            int cardinality = 0;
            double covariance = 0.0;
            double meanA = 0.0;
            double meanB = 0.0;
            double varA = 0.0;
            double varB = 0.0;

            // dataA drives the loop and dataB is advanced in step, so the pairs are formed by
            // position.
            using (var enumeratorA = dataA.GetEnumerator())
            using (var enumeratorB = dataB.GetEnumerator())
            {
                while (enumeratorA.MoveNext())
                {
                    enumeratorB.MoveNext();

                    var currentA = enumeratorA.Current;
                    var currentB = enumeratorB.Current;

                    var deltaA = currentA - meanA;
                    // The pre-increment makes cardinality the count including the current element
                    // before the division.
                    var scaleDeltaA = deltaA / ++cardinality;
                    var deltaB = currentB - meanB;
                    var scaleDeltaB = deltaB / cardinality;


                    meanA += scaleDeltaA;
                    meanB += scaleDeltaB;
                    // Single-pass updates of the running means: varA and varB accumulate sums of
                    // squared deviations and covariance the sum of co-deviations. None is divided
                    // by n, since that factor cancels in the ratio below.
                    varA += scaleDeltaA * deltaA * (cardinality - 1);
                    varB += scaleDeltaB * deltaB * (cardinality - 1);
                    covariance += deltaA * deltaB * (cardinality - 1) / cardinality;
                }
            }

            //计算判定系数
            double r2 = (covariance / Math.Sqrt(varA * varB)) * (covariance / Math.Sqrt(varA * varB));

            // For A=[1,2,3] and B=[2,4,6], the loop ends with covariance 4, varA 2 and varB 8, so
            // r = 4/√16 = 1 and r² = 1. A constant series leaves its variance and the covariance
            // at 0, so the result is NaN; empty input also gives NaN.
            return r2;
        }
        #region 算法

        /// <summary>
        /// 计算高斯矩阵 消元，获得未知数系数数组 再计算出走外华数
        /// -1 返回计算拟合曲线方程系数数组 
        /// -2 返回源数据经过消元变换后的数组
        /// </summary>
        /// <param name="guass">高斯矩阵,用于计算最小二乘法中方程组系数值</param>
        /// <param name="count">未知量数量</param>
        /// <returns></returns>
        private static double[] Cal_Guass(double[,] guass, int count)
        {
            double temp;
            double[] result;//返回的结果系数数组
            // Forward elimination runs column by column on a count × (count + 1) augmented matrix
            // and modifies guass in place.
            for (int j = 0; j < count; j++)
            {
                // In partial pivoting, the row with the largest absolute value in column j, at or
                // below the diagonal, becomes the pivot row, which keeps the divisor below as
                // large as possible.
                int pos = j;
                //每一行递归比较，获得该列中绝对值最大的一个系数
                double max = Math.Abs(guass[j, j]);
                for (int i = j; i < count; i++)
                {
                    if (Math.Abs(guass[i, j]) > max)
                    {
                        max = Math.Abs(guass[i, j]);
                        pos = i;
                    }
                }

                //找出该列绝对值最大的那行作为主元行
                if (pos != j)
                {
                    // Swapping starts at column j, because columns left of j are already zero in
                    // both rows.
                    for (int k = j; k <= count; k++)
                    {
                        temp = guass[pos, k];
                        guass[pos, k] = guass[j, k];
                        guass[j, k] = temp;
                    }
                }
                //消元 将剩下的行都按主元行进行乘法倍数换算 例如 x,y;x`,y`两组数据含有同一个未知量 则进行乘法 获得相同系数的未知量 进行消元
                for (int k = j + 1; k < count; k++)
                {
                    // If the pivot is zero, this double division yields infinity or NaN instead of
                    // throwing.
                    double factor = guass[k, j] / guass[j, j];
                    for (int s = j; s <= count; s++)
                    {
                        guass[k, s] = guass[k, s] - guass[j, s] * factor;
                    }
                }


            }


            // Back-substitution on the now upper-triangular matrix produces the coefficients.
            result = Get_Value(guass, count);
            return result;

        }

        /// <summary>
        /// 取出值  以根据高斯矩阵计算出系数矩阵
        /// </summary>
        /// <param name="guass"></param>
        /// <param name="count">未知量 例如函数值y x集合大小</param>
        /// <returns></returns>
        private static double[] Get_Value(double[,] guass, int count)//最小二乘法获得的数组表
        {
            double[] output = new double[count];

            // Null is returned when two or more diagonal entries are zero.
            if (Enumerable.Range(0, count).Count(i => guass[i, i] != 0) < count - 1)
            {
                return null;
            }

            //y[x1,x2,x3...] y[x1,x2...]
            //d[x1,x2,x3] d[x1,x2,x3]
            output[count - 1] = guass[count - 1, count] / guass[count - 1, count - 1];

            // Back-substitution runs from the last row upward. output[i] is still 0 when j equals
            // i, so that term adds nothing, and only the already solved unknowns to the right are
            // subtracted.
            for (int i = count - 2; i >= 0; i--)
            {
                double temp = 0;
                for (int j = i; j < count; j++)
                {
                    temp += output[j] * guass[i, j];
                }
                output[i] = (guass[i, count] - temp) / guass[i, i];
            }

            return output;
        }


        //构造增广矩阵，用于解方程组
        private static double[,] Get_Array(double[] y, double[] x, int n)
        {
            // The matrix has n + 1 rows for the unknowns and n + 2 columns, the last holding the
            // right-hand side; it is allocated before the length check.
            double[,] guass = new double[n + 1, n + 2];

            if (y.Length != x.Length)
            {
                throw new Exception("两个输入数组长度不一！");
            }

            //非矩阵初始化
            for (int j = 0; j <= n; j++)
            {
                for (int k = 0; k <= n; k++)
                {
                    // Entry [j,k] is Σx^(j+k); for x=[1,2,3] and n=1 this gives [[3,6],[6,14]].
                    // The right-hand side column from Cal_multi is then [Σy, Σxy].
                    guass[j, k] = Cal_sum(x, j + k);
                }
                guass[j, n + 1] = Cal_multi(y, x, j);
            }
            return guass;
        }

        /// <summary>
        /// 返回幂运算之和 
        /// </summary>
        /// <param name="input">数组</param>
        /// <param name="order">幂</param>
        /// <returns></returns>
        private static double Cal_sum(double[] input, int order)
        {
            int size = input.Length;
            double sum = 0;
            for (int i = 0; i < size; i++)
            {
                // Math.Pow(0, 0) is 1, so order 0 counts every element, zeros included, and gives
                // the sample size.
                sum += Math.Pow(input[i], order);
            }
            return sum;
        }

        /// <summary>
        /// 返回y=a+bx 或 y=ax^2 传入不同的order值
        /// </summary>
        /// <param name="y">未知量y</param>
        /// <param name="x">未知量x</param>
        /// <param name="order">模型</param>
        /// <returns></returns>
        private static double Cal_multi(double[] y, double[] x, int order)
        {
            int size = x.Length;
            double sum = 0;

            for (int i = 0; i < size; i++)
            {
                // The loop runs over x's length; Get_Array has already checked that y has the same
                // length.
                sum += Math.Pow(x[i], order) * y[i];//x^order * y
            }

            return sum;
        }


        #endregion
        #endregion
    }
}
