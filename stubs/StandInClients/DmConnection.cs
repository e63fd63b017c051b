// Stand-in for Dm.DmConnection, the DM client (see StandInConnection): it takes
// "Server=...;Port=...;User Id=...;PWD=...;Schema=..." and reaches the PostgreSQL database named
// as the schema.
using StandInClients;
using System.Data.Common;

namespace Dm
{
    public class DmConnection : StandInConnection
    {
        public DmConnection(string strConnectionString)
        {
            ConnectionString = strConnectionString;
        }

        protected override string ToNpgsql(DbConnectionStringBuilder own)
        {
            return Npgsql(Value(own, "Server"), Value(own, "Port"), Value(own, "Schema"), Value(own, "User Id"), Value(own, "PWD"));
        }
    }
}
