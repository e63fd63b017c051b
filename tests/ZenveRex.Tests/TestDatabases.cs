/*
 * Holds the connection settings for the test servers. Each setting is read from an environment
 * variable and falls back to a default. Target builds the CNAS target description and Source the
 * instrument source description, and both choose the MySQL port only for MySQL and the PostgreSQL
 * port for everything else. Execute runs raw setup SQL through MySqlConnector or Npgsql.
 */
using CnasSynchrousModel;
using MySqlConnector;
using Npgsql;
using System;
using System.Data.Common;

namespace ZenveRex.Tests
{
    /// <summary>The test servers that .ci/setup-db starts; environment variables may point elsewhere.</summary>
    public static class TestDatabases
    {
        /// <summary>
        /// These properties read the environment on every access, so a variable changed during a
        /// run takes effect at the next use.
        /// </summary>
        public static string Host { get { return Env("ZR_DB_HOST", "127.0.0.1"); } }
        public static string User { get { return Env("ZR_DB_USER", "zenverex"); } }
        public static string Password { get { return Env("ZR_DB_PWD", "zenverex"); } }
        public static string MySqlPort { get { return Env("ZR_MYSQL_PORT", "3306"); } }
        public static string PgPort { get { return Env("ZR_PG_PORT", "5432"); } }

        private static string Env(string strName, string strDefault)
        {
            // Only an unset variable gets the default, so a variable set to an empty value stays
            // empty.
            return Environment.GetEnvironmentVariable(strName) ?? strDefault;
        }

        public static bool IsMySql(string strKind)
        {
            // Any other kind string is treated as PostgreSQL by every caller here.
            return strKind == "mysql";
        }

        public static DataBaseInfo Target(string strKind, string strDatabase = "zr_target")
        {
            // DataBaseCode carries the kind string, and the database defaults to zr_target.
            return new DataBaseInfo { DBHost = Host, DBName = strDatabase, DBUser = User, DBPwd = Password, DBPort = IsMySql(strKind) ? MySqlPort : PgPort, DataBaseCode = strKind };
        }

        public static InstrumentDataSourceInfo Source(DataSourceType type, string strDatabase = "zr_source")
        {
            // Only MySQLServer gets the MySQL port, and every other source type, SqlServer
            // included, gets the PostgreSQL port.
            return new InstrumentDataSourceInfo { InstrumentDataSourceType = type, Host = Host, ServerName = strDatabase, UserId = User, UserPwd = Password, Port = type == DataSourceType.MySQLServer ? MySqlPort : PgPort };
        }

        /// <summary>Runs each statement on the given database.</summary>
        public static void Execute(string strKind, string strDatabase, params string[] statements)
        {
            // The cast gives both branches of the conditional the common type DbConnection.
            using (DbConnection connection = IsMySql(strKind)
                ? (DbConnection)new MySqlConnection($"Server={Host};Port={MySqlPort};Database={strDatabase};User ID={User};Password={Password}")
                : new NpgsqlConnection($"Host={Host};Port={PgPort};Database={strDatabase};Username={User};Password={Password}"))
            {
                connection.Open();
                // Statements run in order, each with its own command and no transaction, so a
                // failing one throws and leaves the earlier ones applied.
                foreach (string statement in statements)
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = statement;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public static string DateTimeType(string strKind)
        {
            // These are each server's column types for date and time values.
            return IsMySql(strKind) ? "DATETIME" : "TIMESTAMP";
        }
    }
}
