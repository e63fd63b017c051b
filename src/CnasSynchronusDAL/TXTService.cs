/*
 * Reads a delimited text file into one DataTable named "TXT", with every value a string. ReadFile
 * does the work for both public methods. It skips the leading lines, drops blank lines, and splits
 * and trims each line. It then takes the column names from the first remaining line or numbers the
 * columns, and can append the file's last write time to every row. Errors are logged and the table
 * built so far is returned, possibly empty.
 */
using CnasSynchronousCommon;
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace CnasSynchronusDAL
{
    /// <summary>
    /// An instrument's text file: one table under the key "TXT", fields split by SplitType. In data
    /// mode "0" the line at StartLineIndex holds the column names; otherwise the columns are
    /// Column1..N and the data starts there.
    /// </summary>
    public class TXTService : ITXTService
    {
        public Dictionary<string, DataTable> GetInstrumentData(TXTOpenParams openParams)
        {
            // The key is "TXT" even when reading failed and the table is empty.
            return new Dictionary<string, DataTable> { { "TXT", ReadFile(openParams) } };
        }

        /// <summary>Every row: the caller filters by date.</summary>
        public DataTable GetInstrumentDataByDate(TXTOpenParams openParams, ConditionParams condition)
        {
            // The condition is not used.
            return ReadFile(openParams);
        }

        private static DataTable ReadFile(TXTOpenParams openParams)
        {
            DataTable dt = new DataTable("TXT");
            try
            {
                // An empty SplitType falls back to a comma. The separator is matched as a whole
                // string, so multi-character separators also work.
                string[] separator = { string.IsNullOrEmpty(openParams.SplitType) ? "," : openParams.SplitType };
                // Skip runs before blank lines are removed, so StartLineIndex counts blank lines
                // too. For example, 2 drops the first two physical lines.
                List<string[]> lines = File.ReadAllLines(openParams.StrPath).Skip(openParams.StartLineIndex)
                    .Where(l => l.Trim() != "").Select(l => l.Split(separator, StringSplitOptions.None).Select(s => s.Trim()).ToArray()).ToList();
                // A repeated header name makes Columns.Add throw, and the catch then returns the
                // columns added so far with no rows.
                if (openParams.TxtFileMode == "0")
                {
                    foreach (string strName in lines.FirstOrDefault() ?? new string[0])
                        dt.Columns.Add(strName);
                    lines = lines.Skip(1).ToList();
                }
                else
                {
                    // The widest line sets the column count. For example, lines of 3 and 5 fields
                    // give Column1 to Column5. With no lines there are no columns.
                    for (int i = 1; i <= lines.Select(l => l.Length).DefaultIfEmpty(0).Max(); i++)
                        dt.Columns.Add("Column" + i);
                }
                // iFields counts only the data columns, taken before CreateDate is appended, so
                // the date goes at index iFields.
                int iFields = dt.Columns.Count;
                // The same local last write time, as text, is used for every row.
                string strCreateDate = File.GetLastWriteTime(openParams.StrPath).ToString("yyyy-MM-dd HH:mm:ss");
                if (openParams.IfCustomCreateDateColumn)
                    dt.Columns.Add("CreateDate");
                foreach (string[] fields in lines)
                {
                    object[] values = new object[dt.Columns.Count];
                    // Short lines are padded with empty strings. In header mode, fields beyond the
                    // header's count are dropped. For example, with three header names, a
                    // two-field line gets "" in the third column.
                    for (int i = 0; i < iFields; i++)
                        values[i] = i < fields.Length ? fields[i] : "";
                    if (openParams.IfCustomCreateDateColumn)
                        values[iFields] = strCreateDate;
                    dt.Rows.Add(values);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dt;
        }
    }
}
