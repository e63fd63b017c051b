/*
 * Gives the shared base class DM's connection and reuses the Oracle service's dictionary SQL,
 * which DM accepts.
 */
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using Dm;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    /// <summary>DM source; StrServer is the schema. DM keeps Oracle's dictionary views.</summary>
    public class DmDBService : DBServiceBase<DmOpenParams>, IDmDBService
    {
        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            // StrServer is passed as the Schema key rather than as a database name.
            return new DmConnection(BuildConnectionString("Server", strHost, "Port", strPort, "User Id", strUser, "PWD", strPwd, "Schema", strServer));
        }

        /// <summary>
        /// With ":" the base class names parameters and placeholders ":p0", the style the shared
        /// Oracle dictionary SQL uses.
        /// </summary>
        protected override string ParamMarker { get { return ":"; } }

        protected override string TablesSql { get { return OracleDBService.UserTablesSql; } }

        protected override string ColumnsSql { get { return OracleDBService.UserTabColumnsSql; } }
    }
}
