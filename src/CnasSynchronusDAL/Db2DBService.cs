/*
 * Gives the shared database base class DB2's connection and dictionary SQL; all querying,
 * parameter binding and writing happen in the base class.
 */
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using IBM.Data.DB2;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    /// <summary>DB2 as the intermediate database.</summary>
    public class Db2DBService : DBServiceBase<ServerOpenParams>, IDB2DBService
    {
        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            // Host and port are joined as host:port, and the port part is omitted when empty; e.g.
            // "db1" with "50000" gives Server=db1:50000. Empty values are left out of the string.
            return new DB2Connection(BuildConnectionString("Server", strHost + (string.IsNullOrEmpty(strPort) ? "" : ":" + strPort), "Database", strServer, "UID", strUser, "PWD", strPwd));
        }

        protected override string TablesSql
        {
            // Lists only tables of the current schema, with the column aliased TableName as the
            // base class expects.
            get { return "SELECT TABNAME AS \"TableName\" FROM syscat.tables WHERE TABSCHEMA = CURRENT_SCHEMA AND TYPE = 'T' ORDER BY TABNAME"; }
        }

        protected override string ColumnsSql
        {
            get
            {
                // Type names are lower-cased, and LENGTH fills both character lengths and the
                // precision. The table name is bound to @p0 with the base's default "@" marker.
                return "SELECT COLNAME AS \"ColumnName\", CASE TYPENAME WHEN 'VARCHAR' THEN 'varchar' WHEN 'DECIMAL' THEN 'decimal' WHEN 'BIGINT' THEN 'bigint' ELSE LOWER(TYPENAME) END AS \"DataType\", "
                    + "LENGTH AS \"CharMaxLenth\", LENGTH AS \"CharOcterLenth\", CASE NULLS WHEN 'N' THEN 'NO' ELSE 'YES' END AS \"IsNullable\", "
                    + "LENGTH AS \"NumericPrecision\", SCALE AS \"NumericScale\" FROM syscat.columns WHERE TABSCHEMA = CURRENT_SCHEMA AND TABNAME = @p0 ORDER BY COLNO";
            }
        }
    }
}
