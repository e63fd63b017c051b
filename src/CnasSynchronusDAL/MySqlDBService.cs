/*
 * Gives DBServiceBase what it needs to work with MySQL through MySqlConnector: a connection built
 * from separate host, port, database and credential fields, plus two catalogue queries for listing
 * tables and describing one table's columns.
 */
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using MySqlConnector;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    /// <summary>MySQL and MariaDB, as a source and as the intermediate database.</summary>
    public class MySqlDBService : DBServiceBase<MySQLOpenParams>, IMySqlDBService
    {
        /// <summary>
        /// strServer is the database name. The connect timeout is fixed at 10 seconds.
        /// </summary>
        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            return new MySqlConnection(BuildConnectionString("Server", strHost, "Port", strPort, "Database", strServer,
                "User ID", strUser, "Password", strPwd, "Connection Timeout", "10"));
        }

        protected override string TablesSql
        {
            // DATABASE() limits the list to the connection's current database. Views are left out.
            get { return "SELECT TABLE_NAME AS TableName FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME"; }
        }

        protected override string ColumnsSql
        {
            get
            {
                // @p0 is the table name. The aliases, including the spellings CharMaxLenth and
                // CharOcterLenth, are the same ones the Oracle, SQL Server and Npgsql queries
                // return, so every server reports columns under the same names.
                return "SELECT COLUMN_NAME AS ColumnName, DATA_TYPE AS DataType, CHARACTER_MAXIMUM_LENGTH AS CharMaxLenth, CHARACTER_OCTET_LENGTH AS CharOcterLenth, "
                    + "IS_NULLABLE AS IsNullable, NUMERIC_PRECISION AS NumericPrecision, NUMERIC_SCALE AS NumericScale "
                    + "FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @p0 ORDER BY ORDINAL_POSITION";
            }
        }
    }
}
