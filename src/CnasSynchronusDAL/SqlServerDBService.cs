/*
 * Gives DBServiceBase what it needs to work with SQL Server through System.Data.SqlClient. The
 * connection comes either from separate host, port and database fields or from a whole connection
 * string in the open params. The catalogue queries use INFORMATION_SCHEMA. TestConnect reuses the
 * base class's Run with the same connection factory.
 */
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System.Data.Common;
using System.Data.SqlClient;

namespace CnasSynchronusDAL
{
    /// <summary>SQL Server source.</summary>
    public class SqlServerDBService : DBServiceBase<SqlServerOpenParams>, ISqlServerService
    {
        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            // SQL Server puts the port after a comma. For example, host "srv" and port "1433" give
            // "srv,1433". An empty port leaves the host unchanged.
            return new SqlConnection(BuildConnectionString("Data Source", string.IsNullOrEmpty(strPort) ? strHost : strHost + "," + strPort,
                "Initial Catalog", strServer, "User ID", strUser, "Password", strPwd, "Connect Timeout", "10"));
        }

        /// <summary>The format config's connection string, when set, is used as it is.</summary>
        protected override DbConnection CreateConnection(SqlServerOpenParams openParams)
        {
            // A connection string that is null, empty or whitespace counts as unset and falls back
            // to the base overload.
            return string.IsNullOrWhiteSpace(openParams.StrConnecttion) ? base.CreateConnection(openParams) : new SqlConnection(openParams.StrConnecttion);
        }

        protected override string TablesSql
        {
            // There is no schema filter, so tables of every schema in the catalogue are listed.
            // Views are left out.
            get { return "SELECT TABLE_NAME AS TableName FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME"; }
        }

        protected override string ColumnsSql
        {
            get
            {
                // There is no schema filter here either, so two tables with the same name in
                // different schemas return both sets of columns under @p0.
                return "SELECT COLUMN_NAME AS ColumnName, DATA_TYPE AS DataType, CHARACTER_MAXIMUM_LENGTH AS CharMaxLenth, CHARACTER_OCTET_LENGTH AS CharOcterLenth, "
                    + "IS_NULLABLE AS IsNullable, NUMERIC_PRECISION AS NumericPrecision, NUMERIC_SCALE AS NumericScale "
                    + "FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @p0 ORDER BY ORDINAL_POSITION";
            }
        }

        public bool TestConnect(SqlServerOpenParams openParams)
        {
            // The body only returns true. Opening the connection is left to Run, with false as its
            // third argument.
            return Run(() => CreateConnection(openParams), connection => true, false);
        }
    }
}
