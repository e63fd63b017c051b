/*
 * Reads a FoxPro table (.dbf) into a DataTable by parsing the file's bytes itself: the header, the
 * 32-byte field descriptors and the fixed-width records. GetInstrumentData and
 * GetInstrumentDataStruct both call Read, the first with rows and the second with columns only.
 * GetInstrumentDataByDate reads every row, then removes each row whose date field is missing or
 * not later than the condition's date. Read chooses the text encoding from header byte 29 through
 * dicCodePages, and FieldValue turns each field's bytes into a value of its column's type. Read
 * logs any failure and returns null, which the public methods turn into an empty dictionary or an
 * empty table.
 */
using CnasSynchronousCommon;
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CnasSynchronusDAL
{
    /// <summary>
    /// An instrument's FoxPro table (.dbf), read directly: fields of type C, N, F, D, T, L and I.
    /// The table is named after the file, without its extension.
    /// </summary>
    public class FoxProDBService : IFoxProService
    {
        /// <summary>
        /// The dictionary holds at most one table, keyed by the file name without its extension,
        /// and it is empty when Read fails.
        /// </summary>
        public Dictionary<string, DataTable> GetInstrumentData(FoxProOpenParams openParams)
        {
            Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
            DataTable dt = Read(openParams.StrPath, true);
            if (dt != null)
                dic.Add(dt.TableName, dt);
            return dic;
        }

        /// <summary>
        /// The rows whose date field is later than the date: a D or T field as it is, a C field
        /// read with the time format.
        /// </summary>
        public DataTable GetInstrumentDataByDate(FoxProOpenParams openParams, ConditionParams condition)
        {
            // A failed read gives an empty table with no columns, so the column check below
            // returns its empty clone.
            DataTable dt = Read(openParams.StrPath, true) ?? new DataTable();
            DateTime dateValue;
            // An unknown column or an unparsable date gives the table's columns with no rows, not
            // every row. TryParse here uses the current culture.
            if (!dt.Columns.Contains(condition.DateColumn) || !DateTime.TryParse(condition.DateValue, out dateValue))
                return dt.Clone();
            // ToList copies the rows first, because removing rows from dt.Rows while enumerating
            // it directly would break the enumeration.
            foreach (DataRow dr in dt.Rows.Cast<DataRow>().ToList())
            {
                DateTime? rowDate = ToDate(dr[condition.DateColumn], openParams.timeFormat);
                // Only rows strictly later than the date stay. Rows equal to it are removed. A
                // DBNull cell has empty text, so ToDate returns null and the row is removed as
                // well.
                if (rowDate == null || rowDate <= dateValue)
                    dt.Rows.Remove(dr);
            }
            return dt;
        }

        /// <summary>
        /// The condition is not used. The result always comes from StrPath, with its columns and no
        /// rows.
        /// </summary>
        public DataTable GetInstrumentDataStruct(FoxProOpenParams openParams, ConditionParams condition)
        {
            return Read(openParams.StrPath, false) ?? new DataTable();
        }

        /// <summary>
        /// DateTime cells, from D and T fields, pass through as they are. Anything else is parsed
        /// from its trimmed text, first exactly with strFormat in the invariant culture, then
        /// loosely in the current culture. The result is null when both parses fail.
        /// </summary>
        private static DateTime? ToDate(object value, string strFormat)
        {
            if (value is DateTime) return (DateTime)value;
            DateTime dateTime;
            string strText = value.ToString().Trim();
            if (!string.IsNullOrEmpty(strFormat) && DateTime.TryParseExact(strText, strFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                return dateTime;
            return DateTime.TryParse(strText, out dateTime) ? dateTime : (DateTime?)null;
        }

        /// <summary>Code pages of the marks that header byte 29 holds.</summary>
        private static readonly Dictionary<byte, int> dicCodePages = new Dictionary<byte, int>
        {
            { 0x01, 437 }, { 0x02, 850 }, { 0x03, 1252 }, { 0x64, 852 }, { 0x78, 950 }, { 0x79, 949 }, { 0x7A, 936 }, { 0x7B, 932 }, { 0x7C, 874 },
            { 0x7D, 1255 }, { 0x7E, 1256 }, { 0x4D, 936 }, { 0x4E, 949 }, { 0x4F, 950 }, { 0xC8, 1250 }, { 0xC9, 1251 }, { 0xCA, 1254 }, { 0xCB, 1253 }
        };

        /// <summary>The table of a .dbf file, text in the code page its header marks; null when it cannot be read.</summary>
        private static DataTable Read(string strPath, bool ifRows)
        {
            try
            {
                byte[] data = File.ReadAllBytes(strPath);
                DataTable dt = new DataTable(Path.GetFileNameWithoutExtension(strPath));
                // Fixed header offsets: the record count is a 32-bit integer at byte 4, the header
                // length a 16-bit integer at byte 8, and the record length a 16-bit integer at
                // byte 10.
                int iRecords = BitConverter.ToInt32(data, 4);
                int iHeaderLength = BitConverter.ToInt16(data, 8);
                int iRecordLength = BitConverter.ToInt16(data, 10);
                int iCodePage;
                // A mark that is not in dicCodePages, zero included, falls back to
                // Encoding.Default.
                Encoding encoding = dicCodePages.TryGetValue(data[29], out iCodePage) ? Encoding.GetEncoding(iCodePage) : Encoding.Default;
                List<Tuple<char, int, int>> fields = new List<Tuple<char, int, int>>();
                // Field offsets start at 1 because byte 0 of every record is the deletion flag
                // that is checked below.
                int iOffset = 1;
                // Descriptors follow the header in 32-byte steps. The loop stops at the 0x0D
                // terminator or before a descriptor would run past the header length. For example,
                // a header length of 97 with two fields reads positions 32 and 64, then finds 0x0D
                // at 96.
                for (int pos = 32; pos + 32 <= iHeaderLength && data[pos] != 0x0D; pos += 32)
                {
                    // Each descriptor holds the name in bytes 0–10, padded with zeros or spaces,
                    // the type letter in byte 11 and the length in byte 16. A single byte caps a
                    // field at 255 bytes.
                    string strName = Encoding.ASCII.GetString(data, pos, 11).TrimEnd('\0', ' ');
                    char type = (char)data[pos + 11];
                    // Each tuple holds the type, the field's offset in the record and its length.
                    // For example, fields of length 10 and 8 get offsets 1 and 11.
                    fields.Add(Tuple.Create(type, iOffset, (int)data[pos + 16]));
                    iOffset += data[pos + 16];
                    // Each column's type must match what FieldValue returns for that letter, or
                    // Rows.Add throws.
                    dt.Columns.Add(strName, type == 'N' ? typeof(decimal) : type == 'F' ? typeof(double) : type == 'D' || type == 'T' ? typeof(DateTime)
                        : type == 'L' ? typeof(bool) : type == 'I' ? typeof(int) : typeof(string));
                }
                // When ifRows is false the loop body never runs, so only the columns are built.
                for (int r = 0; ifRows && r < iRecords; r++)
                {
                    // For example, with a header length of 97 and a record length of 19, record 2
                    // starts at 97 + 2 × 19 = 135.
                    int iStart = iHeaderLength + r * iRecordLength;
                    // A truncated file stops at the last whole record instead of throwing.
                    if (iStart + iRecordLength > data.Length) break;
                    // A record whose flag byte is '*' is deleted and gets no row.
                    if (data[iStart] == '*') continue;
                    dt.Rows.Add(fields.Select(f => FieldValue(data, iStart + f.Item2, f.Item1, f.Item3, encoding)).ToArray());
                }
                return dt;
            }
            catch (Exception ex)
            {
                // Parse errors from FieldValue also land here, so one bad field discards the whole
                // table. Only the message is logged.
                AppLog.Error(ex.Message);
                return null;
            }
        }

        private static object FieldValue(byte[] data, int iStart, char type, int iLength, Encoding encoding)
        {
            string strText = type == 'T' || type == 'I' ? "" : encoding.GetString(data, iStart, iLength).Trim();
            switch (type)
            {
                case 'N':
                    // A blank field becomes DBNull. The parse uses the invariant culture, so '.'
                    // is the decimal point. Non-numeric text throws, and Read then returns null.
                    return strText == "" ? DBNull.Value : (object)decimal.Parse(strText, CultureInfo.InvariantCulture);
                case 'F':
                    return strText == "" ? DBNull.Value : (object)double.Parse(strText, CultureInfo.InvariantCulture);
                case 'D':
                    // D fields hold eight digits, year, month and day.
                    return strText == "" ? DBNull.Value : (object)DateTime.ParseExact(strText, "yyyyMMdd", CultureInfo.InvariantCulture);
                case 'T':
                    // For example, day number 2440589 with 3,600,000 ms gives one day and one hour
                    // after the day named below. A day number of 0 means an empty value.
                    int iDay = BitConverter.ToInt32(data, iStart);
                    // A Julian day number and the milliseconds since midnight; day 2440588 is 1970-01-01.
                    return iDay == 0 ? DBNull.Value : (object)new DateTime(1970, 1, 1).AddDays(iDay - 2440588).AddMilliseconds(BitConverter.ToInt32(data, iStart + 4));
                case 'L':
                    // Contains tests the whole text against each letter set. T, t, Y and y give
                    // true, and F, f, N and n give false. Empty text would match both sets, so it
                    // is excluded explicitly and becomes DBNull, like any other text.
                    return "TtYy".Contains(strText) && strText != "" ? true : "FfNn".Contains(strText) && strText != "" ? (object)false : DBNull.Value;
                case 'I':
                    // A 4-byte integer with no empty marker, so a blank field reads as 0.
                    return BitConverter.ToInt32(data, iStart);
                default:
                    return strText;
            }
        }
    }
}
