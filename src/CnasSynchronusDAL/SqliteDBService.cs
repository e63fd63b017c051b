using CnasSynchronusIDAL;
using CnasSynchrousModel;
using Mono.Data.Sqlite;
using System;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    /// <summary>An instrument's SQLite file.</summary>
    public class SqliteDBService : SourceDBServiceBase<SqliteOpenParams>, ISqliteService
    {
        /// <summary>A password is given only when one is set.</summary>
        protected override DbConnection CreateConnection(SqliteOpenParams openParams)
        {
            return new SqliteConnection(BuildConnectionString("Data Source", openParams.StrPath, "Password", openParams.StrPwd, "FailIfMissing", "True"));
        }

        protected override string TablesSql
        {
            get { return "SELECT name AS TableName FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name"; }
        }

        protected override string AutoSql(SqliteOpenParams openParams)
        {
            return openParams.autoSql;
        }

        /// <summary>Mono.Data.Sqlite reports REAL as single precision, but SQLite stores it as a double.</summary>
        protected override Type FieldType(DbDataReader reader, int i)
        {
            Type type = base.FieldType(reader, i);
            return type == typeof(float) ? typeof(double) : type;
        }

        protected override object FieldValue(DbDataReader reader, int i)
        {
            return base.FieldType(reader, i) == typeof(float) && !reader.IsDBNull(i) ? reader.GetDouble(i) : base.FieldValue(reader, i);
        }

        /// <summary>SQLite keeps dates as text, so the date is compared as the text given.</summary>
        protected override object DateParameter(SqliteOpenParams openParams, string strDate)
        {
            return strDate;
        }
    }
}
