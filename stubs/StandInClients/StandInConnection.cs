// Stand-in base for the Oracle, DM and DB2 client connections: no .NET Framework client of those
// databases is served and none of their servers runs here. Each stand-in turns its own
// connection string into an Npgsql one and hands every call on to PostgreSQL, whose database
// carries the dictionary views of standin-postgres.sql. Commands come from the inner connection.
using Npgsql;
using System.Data;
using System.Data.Common;

namespace StandInClients
{
    public abstract class StandInConnection : DbConnection
    {
        private readonly NpgsqlConnection inner = new NpgsqlConnection();
        private string strConnectionString = "";

        /// <summary>The Npgsql connection string for this client's own form.</summary>
        protected abstract string ToNpgsql(DbConnectionStringBuilder own);

        protected static string Npgsql(string strHost, string strPort, string strDatabase, string strUser, string strPwd)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder { Host = strHost, Database = strDatabase, Username = strUser, Password = strPwd, Timeout = 10 };
            if (!string.IsNullOrEmpty(strPort))
                builder.Port = int.Parse(strPort);
            return builder.ConnectionString;
        }

        protected static string Value(DbConnectionStringBuilder builder, string strKey)
        {
            object value;
            return builder.TryGetValue(strKey, out value) ? value.ToString() : "";
        }

        public override string ConnectionString
        {
            get { return strConnectionString; }
            set
            {
                strConnectionString = value ?? "";
                inner.ConnectionString = ToNpgsql(new DbConnectionStringBuilder { ConnectionString = strConnectionString });
            }
        }

        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
        public override void Open() { inner.Open(); }
        public override void Close() { inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return inner.CreateCommand(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
