// Stands in for the missing framework: reading and writing Excel files (.xls and .xlsx) through NPOI.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using BraraRia.N_CONTROL;
using BraraRia.N_MISPRO.Data;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace BraraRia.N_MISPRO.Data
{
    /// <summary>How a column's values are written: _default by the value's own type, the others as numbers.</summary>
    public enum NpoiColumnType { _default = 0, Decimal, NUMERIC, Number }

    public class NpoiColumnStyle
    {
        public double ColWidth { get; set; }
        public string DataFormat { get; set; }
    }

    /// <summary>Per-column options, keyed by column letter ("A", "J" ...).</summary>
    public class NpoiSheetData
    {
        public Dictionary<string, NpoiColumnType> ColumnType { get; set; }
        public Dictionary<string, NpoiColumnStyle> ColumnStyle { get; set; }
    }

    /// <summary>Per-cell options, keyed by cell reference ("B2" ...).</summary>
    public class NpoiCellData
    {
        public Dictionary<string, string> CellFormula { get; set; }
        public Dictionary<string, short> CellColor { get; set; }
        public Dictionary<string, gtFillPattern> CellFillPattern { get; set; }
    }
}

namespace BraraRia.N_MISPRO.Utility
{
    public static class ExcelUtils
    {
        /// <summary>Most rows an export may hold.</summary>
        public const int ExportRecords = 65535;
    }

    public class TExcelData
    {
        /// <summary>0 -> "A", 25 -> "Z", 26 -> "AA".</summary>
        public static string ColIndexToReference(int index)
        {
            return CellReference.ConvertNumToColString(index);
        }

        public static void CreateExcel_NPOI(string fileName, DataSet ds, bool header, NpoiCellData cellData, NpoiSheetData sheetData, ref string error)
        {
            CreateExcel(new HSSFWorkbook(), fileName, ds, header, cellData, sheetData, ref error);
        }

        public static void CreateExcel_XLSX_NPOI(string fileName, DataSet ds, bool header, NpoiCellData cellData, NpoiSheetData sheetData, ref string error)
        {
            CreateExcel(new XSSFWorkbook(), fileName, ds, header, cellData, sheetData, ref error);
        }

        /// <summary>One sheet per table; the header row shows the columns' captions.</summary>
        private static void CreateExcel(IWorkbook wb, string fileName, DataSet ds, bool header, NpoiCellData cellData, NpoiSheetData sheetData, ref string error)
        {
            try
            {
                foreach (DataTable dt in ds.Tables)
                {
                    ISheet sheet = wb.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Sheet" + (wb.NumberOfSheets + 1) : dt.TableName);
                    var styles = new Dictionary<string, ICellStyle>();
                    var types = new Dictionary<int, NpoiColumnType>();
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        string col = ColIndexToReference(c);
                        NpoiColumnType t;
                        types[c] = sheetData != null && sheetData.ColumnType != null && sheetData.ColumnType.TryGetValue(col, out t) ? t : NpoiColumnType._default;
                        NpoiColumnStyle cs;
                        if (sheetData != null && sheetData.ColumnStyle != null && sheetData.ColumnStyle.TryGetValue(col, out cs) && cs != null)
                        {
                            if (!string.IsNullOrEmpty(cs.DataFormat))
                            {
                                ICellStyle st = wb.CreateCellStyle();
                                st.DataFormat = wb.CreateDataFormat().GetFormat(cs.DataFormat);
                                styles[col] = st;
                            }
                            if (cs.ColWidth > 0)
                                sheet.SetColumnWidth(c, (int)Math.Min(255 * 256, cs.ColWidth * 256 / 7));
                        }
                    }

                    int r = 0;
                    if (header)
                    {
                        IRow hr = sheet.CreateRow(r++);
                        for (int c = 0; c < dt.Columns.Count; c++)
                            hr.CreateCell(c).SetCellValue(dt.Columns[c].Caption);
                    }
                    foreach (DataRow row in dt.Rows)
                    {
                        IRow xr = sheet.CreateRow(r++);
                        for (int c = 0; c < dt.Columns.Count; c++)
                        {
                            ICell cell = xr.CreateCell(c);
                            WriteValue(cell, row[c], types[c]);
                            ICellStyle st;
                            if (styles.TryGetValue(ColIndexToReference(c), out st)) cell.CellStyle = st;
                        }
                    }
                    if (cellData != null) ApplyCellData(wb, sheet, cellData);
                }
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    wb.Write(fs);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        private static void WriteValue(ICell cell, object v, NpoiColumnType type)
        {
            if (v == null || v == DBNull.Value) return;
            if (type != NpoiColumnType._default)
            {
                double d;
                if (double.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    cell.SetCellValue(d);
                else
                    cell.SetCellValue(v.ToString());
                return;
            }
            if (v is double || v is float || v is decimal || v is int || v is long || v is short)
                cell.SetCellValue(Convert.ToDouble(v));
            else if (v is DateTime)
                cell.SetCellValue(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            else
                cell.SetCellValue(v.ToString());
        }

        private static ICell CellAt(ISheet sheet, string reference)
        {
            var cr = new CellReference(reference);
            IRow row = sheet.GetRow(cr.Row) ?? sheet.CreateRow(cr.Row);
            return row.GetCell(cr.Col) ?? row.CreateCell(cr.Col);
        }

        private static void ApplyCellData(IWorkbook wb, ISheet sheet, NpoiCellData cellData)
        {
            if (cellData.CellFormula != null)
            {
                foreach (KeyValuePair<string, string> f in cellData.CellFormula)
                    CellAt(sheet, f.Key).SetCellFormula(f.Value.TrimStart('='));
                sheet.ForceFormulaRecalculation = true;
            }
            var refs = new HashSet<string>();
            if (cellData.CellColor != null) refs.UnionWith(cellData.CellColor.Keys);
            if (cellData.CellFillPattern != null) refs.UnionWith(cellData.CellFillPattern.Keys);
            foreach (string reference in refs)
            {
                if (reference.Trim() == "") continue;
                ICell cell = CellAt(sheet, reference);
                ICellStyle st = wb.CreateCellStyle();
                st.CloneStyleFrom(cell.CellStyle);
                short color;
                if (cellData.CellColor != null && cellData.CellColor.TryGetValue(reference, out color))
                    st.FillForegroundColor = color;
                gtFillPattern pattern;
                if (cellData.CellFillPattern != null && cellData.CellFillPattern.TryGetValue(reference, out pattern))
                    st.FillPattern = (FillPattern)Enum.Parse(typeof(FillPattern), pattern.ToString());
                cell.CellStyle = st;
            }
        }

        /// <summary>Reads every sheet (first row = column names) of an .xls or .xlsx file.</summary>
        public static DataSet ReadExcel(string fileName, string sheetName, string range, bool imex, ref string error)
        {
            if (Path.GetExtension(fileName).ToLowerInvariant() == ".xlsx")
                return ReadExcel_XLSX_NPOI(fileName, sheetName, 0, true, ref error);
            return ReadExcel_NPOI(fileName, sheetName, 0, true, ref error);
        }

        public static DataSet ReadExcel_NPOI(string fileName, string sheetName, int headerRow, bool hasHeader, ref string error)
        {
            return Read(fileName, s => new HSSFWorkbook(s), sheetName, headerRow, hasHeader, ref error);
        }

        public static DataSet ReadExcel_XLSX_NPOI(string fileName, string sheetName, int headerRow, bool hasHeader, ref string error)
        {
            return Read(fileName, s => new XSSFWorkbook(s), sheetName, headerRow, hasHeader, ref error);
        }

        /// <summary>
        /// One table per sheet (only the named one when sheetName is given). The row at headerRow
        /// names the columns when hasHeader, else they are F1, F2 ...; the rows after it are data.
        /// All values come back as text.
        /// </summary>
        private static DataSet Read(string fileName, Func<Stream, IWorkbook> open, string sheetName, int headerRow, bool hasHeader, ref string error)
        {
            var ds = new DataSet();
            try
            {
                IWorkbook wb;
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    wb = open(fs);
                for (int i = 0; i < wb.NumberOfSheets; i++)
                {
                    ISheet sheet = wb.GetSheetAt(i);
                    if (!string.IsNullOrEmpty(sheetName) && !sheet.SheetName.Equals(sheetName.TrimEnd('$'), StringComparison.OrdinalIgnoreCase))
                        continue;
                    ds.Tables.Add(ReadSheet(sheet, headerRow, hasHeader));
                }
                if (ds.Tables.Count == 0)
                    error = "Sheet " + sheetName + " not found";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return ds;
        }

        private static DataTable ReadSheet(ISheet sheet, int headerRow, bool hasHeader)
        {
            var dt = new DataTable(sheet.SheetName);
            int width = 0;
            for (int r = headerRow; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row != null && row.LastCellNum > width) width = row.LastCellNum;
            }
            IRow head = hasHeader ? sheet.GetRow(headerRow) : null;
            for (int c = 0; c < width; c++)
            {
                string name = head == null ? "" : CellText(head.GetCell(c)).Trim();
                if (name == "" || dt.Columns.Contains(name)) name = name == "" ? "F" + (c + 1) : name + (c + 1);
                dt.Columns.Add(name, typeof(string));
            }
            for (int r = hasHeader ? headerRow + 1 : headerRow; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                DataRow dr = dt.NewRow();
                bool any = false;
                for (int c = 0; c < width; c++)
                {
                    string v = CellText(row.GetCell(c));
                    dr[c] = v;
                    if (v.Trim() != "") any = true;
                }
                if (any) dt.Rows.Add(dr);
            }
            return dt;
        }

        private static string CellText(ICell cell)
        {
            if (cell == null) return "";
            CellType t = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (t)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                        return cell.DateCellValue.HasValue ? cell.DateCellValue.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : "";
                    return cell.NumericCellValue.ToString("R", CultureInfo.InvariantCulture);
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue ? "TRUE" : "FALSE";
                default: return "";
            }
        }
    }
}
