/*
 * Reads workbook files through NPOI into DataTables of text. GetInstrumentData loads every sheet.
 * GetInstrumentDataByDate loads one named sheet through GetDataByTableName and keeps the rows
 * whose date text sorts after a given value. Failures are logged and yield empty results or null
 * rather than exceptions.
 */
using CnasSynchronousCommon;
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CnasSynchronusDAL
{
    /// <summary>
    /// An instrument's workbook (.xls or .xlsx, told apart by content): each sheet is a table whose
    /// first row holds the column names. Cells are read as text, real dates as yyyy-MM-dd HH:mm:ss.
    /// </summary>
    public class ExcelDBService : IExcelService
    {
        public Dictionary<string, DataTable> GetInstrumentData(ExcelOpenParams openParams)
        {
            Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
            // On any failure the sheets already read are kept and returned, so the result can be
            // partial.
            try
            {
                IWorkbook workbook = Open(openParams.StrPath);
                for (int i = 0; i < workbook.NumberOfSheets; i++)
                    dic[workbook.GetSheetAt(i).SheetName] = ReadSheet(workbook.GetSheetAt(i));
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dic;
        }

        /// <summary>The rows of the sheet whose date cell, as text, is later than the date.</summary>
        public DataTable GetInstrumentDataByDate(ExcelOpenParams openParams, ConditionParams condition)
        {
            // A missing file or sheet gives null, which becomes an empty table; that table has no
            // date column, so an empty clone is returned.
            DataTable dt = GetDataByTableName(openParams, condition) ?? new DataTable();
            if (!dt.Columns.Contains(condition.DateColumn))
                return dt.Clone();
            // Rows are copied to a list first, so removing rows doesn't disturb the loop.
            foreach (DataRow dr in dt.Rows.Cast<DataRow>().ToList())
            {
                // This is an ordinal text comparison, so it follows time order only when both
                // sides share one layout, such as yyyy-MM-dd HH:mm:ss; e.g. "10" sorts before "9".
                // Equal values are dropped, and a null DateValue acts as "", which keeps every
                // non-empty date.
                if (string.CompareOrdinal(dr[condition.DateColumn].ToString(), condition.DateValue ?? "") <= 0)
                    dt.Rows.Remove(dr);
            }
            return dt;
        }

        public DataTable GetDataByTableName(ExcelOpenParams openParams, ConditionParams condition)
        {
            try
            {
                // A missing file returns null without a log line; other failures are logged below.
                if (!File.Exists(openParams.StrPath)) return null;
                ISheet sheet = Open(openParams.StrPath).GetSheet(condition.TableName);
                return sheet == null ? null : ReadSheet(sheet);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return null;
            }
        }

        private static IWorkbook Open(string strPath)
        {
            // FileShare.ReadWrite lets the file be read while another program holds it open for
            // writing; the workbook is fully loaded before the stream closes.
            using (FileStream stream = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return WorkbookFactory.Create(stream);
        }

        private static DataTable ReadSheet(ISheet sheet)
        {
            DataTable dt = new DataTable(sheet.SheetName);
            // The first physical row is the header, and an empty sheet gives a table with no
            // columns.
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            if (header == null) return dt;
            // LastCellNum is one past the last cell index, so every header cell is read. Blank
            // names get default column names, and duplicate names throw, which the callers log.
            for (int c = 0; c < header.LastCellNum; c++)
                dt.Columns.Add(CellText(header.GetCell(c)));
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                // Missing rows are skipped. Cells past the header width are ignored, and missing
                // cells become "".
                if (row == null) continue;
                dt.Rows.Add(Enumerable.Range(0, dt.Columns.Count).Select(c => (object)CellText(row.GetCell(c))).ToArray());
            }
            return dt;
        }

        private static string CellText(ICell cell)
        {
            if (cell == null) return "";
            // A formula cell is read by its cached result, not recalculated.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    // Date-formatted numbers become date text; other numbers use the invariant
                    // culture, so 3.5 is "3.5" whatever the machine's locale.
                    return DateUtil.IsCellDateFormatted(cell)
                        ? cell.DateCellValue.ToString("yyyy-MM-dd HH:mm:ss")
                        : cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();
                case CellType.String:
                    return cell.StringCellValue;
                // Blank, error and any other cell types read as "".
                default:
                    return "";
            }
        }
    }
}
