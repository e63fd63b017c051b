using CnasSynchronusIDAL;
using CnasSynchrousModel;
using Npgsql;
using NpgsqlTypes;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    /// <summary>Servers that speak the PostgreSQL protocol, reached with Npgsql.</summary>
    public abstract class NpgsqlDBServiceBase<TParams> : DBServiceBase<TParams> where TParams : ServerOpenParams
    {
        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            return new NpgsqlConnection(BuildConnectionString("Host", strHost, "Port", strPort, "Database", strServer,
                "Username", strUser, "Password", strPwd, "Timeout", "10"));
        }

        /// <summary>The date goes untyped, so the server reads it as the date column's type (timestamp or text).</summary>
        protected override object DateParameter(TParams openParams, string strDate)
        {
            return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = strDate };
        }

        protected override string TablesSql
        {
            get { return "SELECT table_name AS \"TableName\" FROM information_schema.tables WHERE table_schema = current_schema() AND table_type = 'BASE TABLE' ORDER BY table_name"; }
        }

        /// <summary>Type names as CnasDataCheck knows them (varchar, decimal, bigint).</summary>
        protected override string ColumnsSql
        {
            get
            {
                return "SELECT column_name AS \"ColumnName\", CASE udt_name WHEN 'numeric' THEN 'decimal' WHEN 'int8' THEN 'bigint' ELSE udt_name END AS \"DataType\", "
                    + "character_maximum_length AS \"CharMaxLenth\", character_octet_length AS \"CharOcterLenth\", is_nullable AS \"IsNullable\", "
                    + "numeric_precision AS \"NumericPrecision\", numeric_scale AS \"NumericScale\" "
                    + "FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @p0 ORDER BY ordinal_position";
            }
        }
    }

    /// <summary>PostgreSQL, as a source and as the intermediate database.</summary>
    public class PostgreSqlDBService : NpgsqlDBServiceBase<PostgreSQLOpenParams>, IPostgreSqlDBService
    {
    }
}
