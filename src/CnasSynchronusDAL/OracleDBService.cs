/*
 * Gives DBServiceBase what it needs to work with Oracle through the managed client: a connection
 * whose data source is host, optional port and service name, the ':' parameter marker, and
 * dictionary queries over the connected user's own tables. Both queries are public constants, so
 * other classes can reuse them.
 */
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using Oracle.ManagedDataAccess.Client;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    /// <summary>Oracle, as a source and as the intermediate database; StrServer is the service name.</summary>
    public class OracleDBService : DBServiceBase<OracleOpenParams>, IOracleService
    {
        /// <summary>Oracle's (and DM's) own tables.</summary>
        public const string UserTablesSql = "SELECT table_name AS \"TableName\" FROM user_tables ORDER BY table_name";

        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            // For example, host "db1", port "1521" and server "ORCL" give "db1:1521/ORCL". An
            // empty port gives "db1/ORCL".
            return new OracleConnection(BuildConnectionString("Data Source", strHost + (string.IsNullOrEmpty(strPort) ? "" : ":" + strPort) + "/" + strServer,
                "User Id", strUser, "Password", strPwd));
        }

        /// <summary>
        /// Oracle binds named parameters with ':', which is why the column query filters on :p0.
        /// </summary>
        protected override string ParamMarker { get { return ":"; } }

        protected override string TablesSql { get { return UserTablesSql; } }

        /// <summary>
        /// UserTabColumnsSql renames types, VARCHAR2 to varchar, NUMBER to decimal and others to
        /// lower case, and maps nullable 'N' to NO and anything else to YES, matching the other
        /// servers' information_schema output.
        /// </summary>
        protected override string ColumnsSql { get { return UserTabColumnsSql; } }

        /// <summary>Oracle's (and DM's) column dictionary, in the names CnasDataCheck reads.</summary>
        public const string UserTabColumnsSql =
            "SELECT column_name AS \"ColumnName\", CASE data_type WHEN 'VARCHAR2' THEN 'varchar' WHEN 'NUMBER' THEN 'decimal' ELSE LOWER(data_type) END AS \"DataType\", "
            + "char_length AS \"CharMaxLenth\", data_length AS \"CharOcterLenth\", CASE nullable WHEN 'N' THEN 'NO' ELSE 'YES' END AS \"IsNullable\", "
            + "data_precision AS \"NumericPrecision\", data_scale AS \"NumericScale\" FROM user_tab_columns WHERE table_name = :p0 ORDER BY column_id";
    }
}
