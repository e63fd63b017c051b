// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnection (see StandInConnection): it takes
// "Data Source=host:port/service;User Id=...;Password=..." and reaches the PostgreSQL database
// named as the service.
using StandInClients;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : StandInConnection
    {
        public OracleConnection(string strConnectionString)
        {
            ConnectionString = strConnectionString;
        }

        protected override string ToNpgsql(DbConnectionStringBuilder own)
        {
            string strSource = Value(own, "Data Source");
            string[] hostPort = strSource.Split('/')[0].Split(':');
            return Npgsql(hostPort[0], hostPort.Length > 1 ? hostPort[1] : "", strSource.Contains("/") ? strSource.Substring(strSource.IndexOf('/') + 1) : "",
                Value(own, "User Id"), Value(own, "Password"));
        }
    }
}
