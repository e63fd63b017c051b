/*
 * Serializable settings classes, one for each kind of source, with every value held as a string,
 * whether it is a mode, a flag, a number or SQL. Each file-based kind has a read mode, a file name
 * format and a date column format, plus its own extras. Each server kind has only AutoSql, and SQL
 * Server adds a connection string. The classes hold no logic. TXTOpenParams keeps its start line
 * as an int and its CreateDate flag as a bool, so the text held here has to be converted when the
 * open params are built.
 */
using System;

namespace CnasSynchrousModel
{
    // How each kind of source is read; stored as XML files in DataConfig\.

    [Serializable]
    public class AccessFormatConfig
    {
        public string ReadAccessFileMode { get; set; }
        public string AccessSuffix { get; set; }
        public string AccessFileNameFormat { get; set; }
        /// <summary>ODBC connection template: {0} the file, {1} the user, {2} the password.</summary>
        public string AccessFileVersion { get; set; }
        /// <summary>
        /// A format given as text, like the other kinds' date column formats.
        /// </summary>
        public string AccessFileDateColumnFormat { get; set; }
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class ExcelFormatConfig
    {
        public string ReadExcelFileMode { get; set; }
        public string ExcelFileNameFormat { get; set; }
        /// <summary>
        /// Shares its name with ExcelOpenParams.ExcelFileVersion.
        /// </summary>
        public string ExcelFileVersion { get; set; }
        public string ExcelFileDateColumnFormat { get; set; }
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class FoxProFormatConfig
    {
        public string ReadFoxProFileMode { get; set; }
        public string FoxProFileNameFormat { get; set; }
        /// <summary>
        /// FoxProDBService reads a C date field with FoxProOpenParams.timeFormat as an exact format
        /// and falls back to a loose parse.
        /// </summary>
        public string FoxProFileDateColumnFormat { get; set; }
        public string SpecialDtOpera { get; set; }
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class SqliteFormatConfig
    {
        public string ReadSqliteFileMode { get; set; }
        public string SqliteFileNameFormat { get; set; }
        /// <summary>When set, overrides the table name in folder mode.</summary>
        public string SqliteFileTableNameFormat { get; set; }
        public string SqliteFileDateColumnFormat { get; set; }
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class NormalFileFormatConfig
    {
        public string ReadNormalFileMode { get; set; }
        public string NormalFileSuffix { get; set; }
        public string NormalFileNameFormat { get; set; }
        /// <summary>"0": the line at the start index holds the column names.</summary>
        public string NormalFileDataMode { get; set; }
        public string NormalFileSplitType { get; set; }
        /// <summary>
        /// Text here, while TXTOpenParams.StartLineIndex is an int that counts blank lines as well.
        /// </summary>
        public string NormalFileStartLineIndex { get; set; }
        public string NormalFileDateColumnFormat { get; set; }
        /// <summary>"0" adds a CreateDate column holding the file's last write time.</summary>
        public string IfCustomCreateDateColumn { get; set; }
    }

    [Serializable]
    public class SqlServerFormatConfig
    {
        /// <summary>
        /// A whole connection string. SqlServerDBService uses SqlServerOpenParams.StrConnecttion in
        /// place of the separate fields when that is set.
        /// </summary>
        public string SqlServerConnection { get; set; }
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class MySqlFormatConfig
    {
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class OracleFormatConfig
    {
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class PostgreSqlFormatConfig
    {
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class KingbaseFormatConfig
    {
        public string AutoSql { get; set; }
    }

    [Serializable]
    public class DmFormatConfig
    {
        public string AutoSql { get; set; }
    }
}
