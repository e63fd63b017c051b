/*
 * Serializable parameter objects handed to the source services, one class for each kind. The
 * server kinds share ServerOpenParams, which holds host, database, credentials, port and custom
 * SQL, and SqlServer adds a whole connection string. The file kinds each carry a path plus
 * whatever their reader needs.
 */
using System;

namespace CnasSynchrousModel
{
    /// <summary>How to reach a database server; StrServer names the database.</summary>
    [Serializable]
    public class ServerOpenParams
    {
        /// <summary>
        /// Each service combines the host with StrPort in its own format: host:port/service for
        /// Oracle, host,port for SQL Server, and separate keys for MySQL and Npgsql.
        /// </summary>
        public string StrHost { get; set; }
        public string StrServer { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        /// <summary>
        /// Text that may be empty. The Oracle and SQL Server builders then leave it out of the data
        /// source.
        /// </summary>
        public string StrPort { get; set; }
        /// <summary>SQL run as given instead of the by-date query; its date is bound to @DateValue.</summary>
        public string autoSql { get; set; }
    }

    [Serializable]
    public class MySQLOpenParams : ServerOpenParams { }

    [Serializable]
    public class PostgreSQLOpenParams : ServerOpenParams { }

    [Serializable]
    public class KingbaseOpenParams : ServerOpenParams { }

    [Serializable]
    public class OracleOpenParams : ServerOpenParams { }

    [Serializable]
    public class DmOpenParams : ServerOpenParams { }

    [Serializable]
    public class SqlServerOpenParams : ServerOpenParams
    {
        /// <summary>A whole connection string; used instead of the other fields when set.</summary>
        public string StrConnecttion { get; set; }
    }

    [Serializable]
    public class ExcelOpenParams
    {
        public string StrPath { get; set; }
        public string ExcelFileVersion { get; set; }
        public string autoSql { get; set; }
    }

    [Serializable]
    public class SqliteOpenParams
    {
        /// <summary>
        /// SqliteDBService opens with FailIfMissing, so a missing file fails instead of being
        /// created.
        /// </summary>
        public string StrPath { get; set; }
        public string StrPwd { get; set; }
        public string autoSql { get; set; }
    }

    [Serializable]
    public class FoxProOpenParams
    {
        /// <summary>
        /// The .dbf file itself. Its name without the extension becomes the table name.
        /// </summary>
        public string StrPath { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        /// <summary>
        /// Used as an exact DateTime format in the invariant culture for dates held as text. An
        /// empty value goes straight to the loose parse.
        /// </summary>
        public string timeFormat { get; set; }
        public string autosql { get; set; }
        public string specialMethod { get; set; }
    }

    [Serializable]
    public class AccessOpenParams
    {
        public string StrPath { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        public string AccessVersionInfo { get; set; }
        public string AccessSpecialDateFormat { get; set; }
        public string autoSql { get; set; }
    }

    [Serializable]
    public class TXTOpenParams
    {
        public string StrPath { get; set; }
        /// <summary>
        /// "0" means the first line read holds the column names. Anything else, null included,
        /// numbers the columns.
        /// </summary>
        public string TxtFileMode { get; set; }
        /// <summary>
        /// A null or empty value means a comma.
        /// </summary>
        public string SplitType { get; set; }
        /// <summary>
        /// Counts physical lines, blank ones included, and is applied before anything else.
        /// </summary>
        public int StartLineIndex { get; set; }
        public string Suffix { get; set; }
        public string FileNameFormat { get; set; }
        /// <summary>
        /// When true, a CreateDate column with the file's last write time is appended after the
        /// data columns.
        /// </summary>
        public bool IfCustomCreateDateColumn { get; set; }
    }
}
