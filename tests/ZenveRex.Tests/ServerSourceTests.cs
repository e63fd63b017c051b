/*
 * Runs the instrument data sources built by InstrumentDataFact against real MySQL and PostgreSQL
 * test servers. The tests cover reading every table, reading rows after a cut-off date, reading
 * table structure, running custom AutoSql from the format config files, comparing text date
 * columns, and link tests. Each theory recreates its tables with TestDatabases.Execute first.
 * Oracle and Dm sources are sent to the zr_standin database on the PostgreSQL port, and the other
 * types to zr_source. The AutoSql test overwrites a config file under DataConfig and writes the
 * saved original text back in finally.
 */
using CnasSynchrousModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace ZenveRex.Tests
{
    public class ServerSourceTests
    {
        private static string Kind(DataSourceType type)
        {
            // MySQLServer uses the MySQL server, and every other type uses the PostgreSQL one.
            return type == DataSourceType.MySQLServer ? "mysql" : "pg";
        }

        /// <summary>The Oracle and DM client stand-ins reach the PostgreSQL database zr_standin.</summary>
        private static string Database(DataSourceType type)
        {
            return type == DataSourceType.Oracle || type == DataSourceType.Dm ? "zr_standin" : "zr_source";
        }

        private static void CreateSourceTables(DataSourceType type)
        {
            string strKind = Kind(type);
            // Dropping first gives every run the same three rows. The second table, lab_other,
            // checks that a whole-database read returns all tables and not just the configured
            // one.
            TestDatabases.Execute(strKind, Database(type),
                "DROP TABLE IF EXISTS lab_result", "DROP TABLE IF EXISTS lab_other",
                "CREATE TABLE lab_result (SampleNo VARCHAR(20), Mad DECIMAL(5,2), TestTime " + TestDatabases.DateTimeType(strKind) + ")",
                "INSERT INTO lab_result VALUES ('S1', 1.10, '2024-01-01 08:00:00'), ('S2', 2.20, '2024-01-05 08:00:00'), ('S3', 3.30, '2024-01-10 08:00:00')",
                "CREATE TABLE lab_other (Code VARCHAR(10))",
                "INSERT INTO lab_other VALUES ('X')");
        }

        private static string FormatFile(DataSourceType type)
        {
            // Any type other than MySQLServer or PostgreSQL falls through to the Kingbase file,
            // and only those three types reach this helper.
            return type == DataSourceType.MySQLServer ? "MySqlFormatConfig.xml" : type == DataSourceType.PostgreSQL ? "PostgreSqlFormatConfig.xml" : "KingbaseFormatConfig.xml";
        }

        [Theory]
        [InlineData(DataSourceType.MySQLServer)]
        [InlineData(DataSourceType.PostgreSQL)]
        [InlineData(DataSourceType.Kingbase)]
        [InlineData(DataSourceType.Oracle)]
        [InlineData(DataSourceType.Dm)]
        public void SourceReadsTablesRowsByDateAndStructure(DataSourceType type)
        {
            CreateSourceTables(type);
            // The cut-off date lies after S1 and before S2, so exactly two rows are newer.
            InstrumentData source = InstrumentDataFact.CreateInstrumentDataSource(TestDatabases.Source(type, Database(type)), "lab_result", "TestTime", "2024-01-03");

            Dictionary<string, DataTable> all = source.GetInstrumentData();
            Assert.Equal(3, all["lab_result"].Rows.Count);
            // GetInstrumentData keys its tables by name, so lab_other is present beside the
            // configured table.
            Assert.Equal("X", all["lab_other"].Rows[0][0]);

            DataTable byDate = source.GetInstrumentDataByDate();
            // S1 is older than the cut-off, leaving S2 and S3. They are sorted because the
            // source's row order is not asserted.
            Assert.Equal(new[] { "S2", "S3" }, byDate.Rows.Cast<DataRow>().Select(r => r["SampleNo"].ToString()).OrderBy(s => s));

            // With no table named, the configured lab_result is used: its three columns come back
            // and no rows.
            DataTable structure = source.GetInstrumentDataStruct();
            Assert.Empty(structure.Rows);
            Assert.Equal(3, structure.Columns.Count);
            DataTable other = source.GetInstrumentDataStruct("lab_other");
            // The name is lowered because PostgreSQL folds unquoted identifiers to lower case,
            // while MySQL keeps "Code" as written.
            Assert.Equal("code", other.Columns[0].ColumnName.ToLower());
            Assert.Empty(other.Rows);
        }

        [Theory]
        [InlineData(DataSourceType.MySQLServer)]
        [InlineData(DataSourceType.PostgreSQL)]
        [InlineData(DataSourceType.Kingbase)]
        public void ByDateRunsAutoSqlWithTheDateBound(DataSourceType type)
        {
            CreateSourceTables(type);
            string strFile = FormatFile(type);
            // The config file's text is read before it is overwritten, so it can be restored
            // afterwards.
            string strShipped = System.IO.File.ReadAllText(System.IO.Path.Combine(CnasSynchronousCommon.FileHelper.getBasePath(), "DataConfig", strFile));
            try
            {
                // @DateValue receives the cut-off. TestTime drops S1 and Mad < 3 drops S3 at 3.30,
                // leaving only S2, which proves the AutoSql ran instead of the default query.
                string strSql = "SELECT SampleNo FROM lab_result WHERE TestTime > @DateValue AND Mad < 3";
                if (type == DataSourceType.MySQLServer)
                    FileOperation.SaveFormatConfigData(new MySqlFormatConfig { AutoSql = strSql }, strFile);
                else if (type == DataSourceType.PostgreSQL)
                    FileOperation.SaveFormatConfigData(new PostgreSqlFormatConfig { AutoSql = strSql }, strFile);
                else
                    FileOperation.SaveFormatConfigData(new KingbaseFormatConfig { AutoSql = strSql }, strFile);
                // The default database zr_source matches where CreateSourceTables put the tables
                // for these three types.
                DataTable dt = InstrumentDataFact.CreateInstrumentDataSource(TestDatabases.Source(type), "lab_result", "TestTime", "2024-01-03").GetInstrumentDataByDate();
                Assert.Equal("S2", Assert.Single(dt.Rows.Cast<DataRow>())[0]);
            }
            finally
            {
                // Restoring in finally keeps the custom SQL from leaking into later tests even
                // when an assertion fails.
                CnasSynchronousCommon.FileHelper.SaveLocalFile(System.IO.Path.Combine(CnasSynchronousCommon.FileHelper.getBasePath(), "DataConfig"), strFile, strShipped);
            }
        }

        [Theory]
        [InlineData(DataSourceType.PostgreSQL)]
        [InlineData(DataSourceType.Kingbase)]
        public void ByDateComparesATextDateColumn(DataSourceType type)
        {
            // Both PostgreSQL and Kingbase sources point at the PostgreSQL server, so one table
            // serves both cases.
            TestDatabases.Execute("pg", "zr_source", "DROP TABLE IF EXISTS lab_text", "CREATE TABLE lab_text (SampleNo VARCHAR(20), TestTime VARCHAR(20))",
                "INSERT INTO lab_text VALUES ('S1', '2024-03-04 08:00:00'), ('S2', '2024-03-05 09:00:00'), ('S3', '2024-03-06 10:30:00')");
            // The cut-off falls at noon on S1's day, so S1's earlier time is excluded. In this
            // fixed-width format, string order matches time order, which keeps S2 and S3.
            DataTable dt = InstrumentDataFact.CreateInstrumentDataSource(TestDatabases.Source(type), "lab_text", "TestTime", "2024-03-04 12:00:00").GetInstrumentDataByDate();
            Assert.Equal(new[] { "S2", "S3" }, dt.Rows.Cast<DataRow>().Select(r => r["SampleNo"].ToString()).OrderBy(s => s));
        }

        [Fact]
        public void LinkTestFailsOnWrongPassword()
        {
            InstrumentDataSourceInfo info = TestDatabases.Source(DataSourceType.PostgreSQL);
            // Correct credentials succeed first, so each false result below comes from the changed
            // setting.
            Assert.True(((PostgreSQLServerInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "")).TestSQLServerLink());
            info.UserPwd = "wrong";
            Assert.False(((PostgreSQLServerInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "")).TestSQLServerLink());
            info.InstrumentDataSourceType = DataSourceType.Kingbase;
            Assert.False(((KingbaseServerInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "")).TestSQLServerLink());
            // Oracle and Dm are sent to zr_standin, so the database name is switched before those
            // types are tried.
            info.ServerName = "zr_standin";
            info.InstrumentDataSourceType = DataSourceType.Oracle;
            Assert.False(((OracleInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "")).TestSQLServerLink());
            info.InstrumentDataSourceType = DataSourceType.Dm;
            Assert.False(((DmServerInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "")).TestSQLServerLink());
            info.UserPwd = TestDatabases.Password;
            // Putting the password back makes Dm succeed, which shows its earlier failure came
            // from the password and not the type.
            Assert.True(((DmServerInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "")).TestSQLServerLink());
            DataBaseInfo mysql = TestDatabases.Target("mysql", "zr_source");
            // The CNAS target side has its own connect test, which is checked here the same way.
            Assert.True(new MySQLCNASDataOperation().TestConnect(mysql.DBHost, mysql.DBName, mysql.DBUser, mysql.DBPwd, mysql.DBPort));
            Assert.False(new MySQLCNASDataOperation().TestConnect(mysql.DBHost, mysql.DBName, mysql.DBUser, "wrong", mysql.DBPort));
        }

        [Fact]
        public void SqlServerWithoutServerGivesFalseAndEmptyResults()
        {
            // The host uses SQL Server's host,port form with port 1, so every call here runs
            // without a reachable server.
            InstrumentDataSourceInfo info = new InstrumentDataSourceInfo { InstrumentDataSourceType = DataSourceType.SqlServer, Host = "127.0.0.1,1", ServerName = "db", UserId = "sa", UserPwd = "x" };
            SQLServerInstrumentData source = (SQLServerInstrumentData)InstrumentDataFact.CreateInstrumentDataSource(info, "t", "d", "2024-01-01");
            // A failed connection gives false and empty results instead of an exception.
            Assert.False(source.TestSQLServerLink());
            Assert.Empty(source.GetInstrumentData());
            Assert.Empty(source.GetInstrumentDataByDate().Rows);
            Assert.Empty(source.GetInstrumentDataStruct("t").Columns);
        }
    }
}
