// Stand-in for IBM.Data.DB2.DB2Connection, the DB2 client (see StandInConnection): it takes
// "Server=host:port;Database=...;UID=...;PWD=..." and reaches the PostgreSQL database of that name.
using StandInClients;
using System.Data.Common;

namespace IBM.Data.DB2
{
    public class DB2Connection : StandInConnection
    {
        public DB2Connection(string strConnectionString)
        {
            ConnectionString = strConnectionString;
        }

        protected override string ToNpgsql(DbConnectionStringBuilder own)
        {
            string[] hostPort = Value(own, "Server").Split(':');
            return Npgsql(hostPort[0], hostPort.Length > 1 ? hostPort[1] : "", Value(own, "Database"), Value(own, "UID"), Value(own, "PWD"));
        }
    }
}
