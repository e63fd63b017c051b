using CnasSynchrousModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace ZenveRex.Tests
{
    public class CnasTargetTests
    {
        public static void CreateTargetTable(string strKind, string strDatabase = "zr_target")
        {
            // Drops and recreates cnas_result so every run starts empty. SyncUser and SyncMac are
            // only emptied and reseeded, so they must already exist in that database. The type of
            // the time column comes from TestDatabases for each kind.
            TestDatabases.Execute(strKind, strDatabase,
                "DROP TABLE IF EXISTS cnas_result",
                "CREATE TABLE cnas_result (SampleNo VARCHAR(10) NOT NULL, Mad DECIMAL(5,2), TestTime " + TestDatabases.DateTimeType(strKind) + ", Instrument VARCHAR(100), Remark VARCHAR(50))",
                "DELETE FROM SyncUser", "DELETE FROM SyncMac",
                "INSERT INTO SyncUser (LoginName, LoginPwd, UserName) VALUES ('admin', 'pw1', 'Admin')",
                "INSERT INTO SyncMac (MacMessage) VALUES ('00-11-22-33-44-55')");
        }

        public static List<SyncParamasInfo> Mappings()
        {
            // Maps three fields to cnas_result, with SampleNo as the key and TestTime as the date
            // field. Instrument is named separately as the instrument column, and Remark gets a
            // fixed value.
            return new[] { "SampleNo", "Mad", "TestTime" }.Select(s => new SyncParamasInfo
            {
                SourceField = s, TargetField = s, TargetTable = "cnas_result", IfPrimaryKey = s == "SampleNo", IfDateField = s == "TestTime"
            }).ToList();
        }

        public static DataTable Rows(params object[][] rows)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("SampleNo");
            dt.Columns.Add("Mad", typeof(decimal));
            dt.Columns.Add("TestTime", typeof(System.DateTime));
            dt.Columns.Add("Instrument");
            dt.Columns.Add("Remark");
            // DataRow converts string cells to the typed columns, so tests may pass Mad and
            // TestTime as text.
            foreach (object[] row in rows)
                dt.Rows.Add(row);
            return dt;
        }

        /// <summary>Every call of a target, against a database that CreateTargetTable prepared.</summary>
        public static void CheckEveryCall(ICnasDataOperation operation, DataBaseInfo dataBase, DataBaseInfo wrongPassword)
        {
            Assert.True(operation.TestConnect(dataBase));
            if (wrongPassword != null)
                Assert.False(operation.TestConnect(wrongPassword));

            // Names are lowered because PostgreSQL returns unquoted identifiers in lower case,
            // while other engines may keep the declared case.
            List<string> tables = operation.GetAllCNASTablesName(dataBase).Rows.Cast<DataRow>().Select(r => r["TableName"].ToString().ToLower()).ToList();
            Assert.Contains("cnas_result", tables);
            Assert.Contains("syncuser", tables);

            DataTable structure = operation.GetCNASTablesStruct("cnas_result", dataBase);
            Assert.Equal(5, structure.Columns.Count);
            Assert.Empty(structure.Rows);

            DataTable types = operation.GetCNASTableTypeLenth("cnas_result", dataBase);
            // Either spelling is accepted for the same reason. CharMaxLenth and NumericScale must
            // match the VARCHAR(10) and DECIMAL(5,2) declared in CreateTargetTable.
            DataRow sample = types.Select("ColumnName = 'SampleNo' OR ColumnName = 'sampleno'").Single();
            Assert.Equal("varchar", sample["DataType"].ToString().ToLower());
            Assert.Equal(10, System.Convert.ToInt32(sample["CharMaxLenth"]));
            Assert.Equal("NO", sample["IsNullable"]);
            DataRow mad = types.Select("ColumnName = 'Mad' OR ColumnName = 'mad'").Single();
            Assert.Equal("decimal", mad["DataType"].ToString().ToLower());
            Assert.Equal(2, System.Convert.ToInt32(mad["NumericScale"]));

            // The entry for the table named other must be ignored, since only cnas_result is
            // written.
            List<CnasConditionMapValue> fixedValues = new List<CnasConditionMapValue>
            {
                new CnasConditionMapValue { TableName = "cnas_result", ColumnName = "Remark", Condition = MapCondition.FIXVALUE, Value = "r" },
                new CnasConditionMapValue { TableName = "other", ColumnName = "Nothing", Condition = MapCondition.FIXVALUE, Value = "n" }
            };
            Assert.Equal(2, operation.InsertDataToCNASTable(Rows(
                new object[] { "S1", "1.5", "2024-01-05 08:00:00", "G1@A", "r" },
                new object[] { "S2", "2.5", "2024-01-07 08:00:00", "G2@A", "r" }), dataBase, Mappings(), "Instrument", fixedValues));
            // S1 comes again with a new value, so the key SampleNo makes this call replace the
            // stored row. The call counts 1, and the table still holds 2 rows, with Mad now 9.5.
            Assert.Equal(1, operation.InsertDataToCNASTable(Rows(new object[] { "S1", "9.5", "2024-01-06 08:00:00", "G1@B", "r" }), dataBase, Mappings(), "Instrument", fixedValues));
            DataTable stored = operation.GetTableData(dataBase, "SELECT SampleNo, Mad, Remark FROM cnas_result ORDER BY SampleNo");
            Assert.Equal(2, stored.Rows.Count);
            Assert.Equal(9.5m, stored.Rows[0]["Mad"]);
            Assert.Equal("r", stored.Rows[0]["Remark"]);

            // Expects the time of the replacing S1 row, which carries G1@B. The first S1 time is
            // gone and S2 carries G2, so neither counts. G9 matches no row and gives an empty
            // string.
            Assert.Equal("2024-01-06 08:00:00", operation.GetMaxTimeByTableName(dataBase, "cnas_result", "TestTime", "Instrument", "G1"));
            Assert.Equal("", operation.GetMaxTimeByTableName(dataBase, "cnas_result", "TestTime", "Instrument", "G9"));

            Assert.Single(operation.GetLoginNameByPwd(dataBase, "admin", "pw1").Rows);
            Assert.Empty(operation.GetLoginNameByPwd(dataBase, "admin", "wrong").Rows);
            Assert.True(operation.CheckMacMessage(dataBase, "00-11-22-33-44-55"));
            Assert.False(operation.CheckMacMessage(dataBase, "66-77-88-99-AA-BB"));

            // Gives true only when the statement changed a row, so an UPDATE that matches none
            // gives false. A query on a missing table gives an empty result rather than an
            // exception.
            Assert.True(operation.InsertTableData(dataBase, "UPDATE cnas_result SET Remark = 'x' WHERE SampleNo = 'S2'"));
            Assert.False(operation.InsertTableData(dataBase, "UPDATE cnas_result SET Remark = 'x' WHERE SampleNo = 'none'"));
            Assert.Equal("x", operation.GetTableData(dataBase, "SELECT Remark FROM cnas_result WHERE SampleNo = 'S2'").Rows[0][0]);
            Assert.Empty(operation.GetTableData(dataBase, "SELECT * FROM no_such_table").Rows);
        }

        [Fact]
        public void MySqlTargetThroughTheFactory()
        {
            CreateTargetTable("mysql");
            DataBaseInfo wrong = TestDatabases.Target("mysql");
            wrong.DBPwd = "wrong";
            ICnasDataOperation operation = CnasDataOperationFact.CnasDataOperation();
            Assert.IsType<MySQLCNASDataOperation>(operation);
            CheckEveryCall(operation, TestDatabases.Target("mysql"), wrong);
        }

        [Fact]
        public void PostgreSqlTarget()
        {
            CreateTargetTable("pg");
            DataBaseInfo wrong = TestDatabases.Target("pg");
            wrong.DBPwd = "wrong";
            CheckEveryCall(new PostgreSQLSQLCNASDataOperation(), TestDatabases.Target("pg"), wrong);
        }

        [Fact]
        public void OracleTargetThroughTheStandInClient()
        {
            CreateTargetTable("pg", "zr_standin");
            DataBaseInfo wrong = TestDatabases.Target("pg", "zr_standin");
            wrong.DBPwd = "wrong";
            ICnasDataOperation operation = (ICnasDataOperation)System.Activator.CreateInstance(typeof(CnasDataOperationFact).Assembly.GetType("ZenveRex.OracleCnasDataOperation"), true);
            CheckEveryCall(operation, TestDatabases.Target("pg", "zr_standin"), wrong);
        }

        [Fact]
        public void Db2TargetThroughTheStandInClient()
        {
            CreateTargetTable("pg", "zr_standin");
            DataBaseInfo dataBase = TestDatabases.Target("pg", "zr_standin");
            DataBaseInfo wrong = TestDatabases.Target("pg", "zr_standin");
            wrong.DBPwd = "wrong";
            DB2CNASDataOperation operation = new DB2CNASDataOperation();
            CheckEveryCall(operation, dataBase, wrong);
            Assert.True(operation.CheckLoginNameAndPwd(dataBase, "admin", "pw1"));
            Assert.False(operation.CheckLoginNameAndPwd(dataBase, "admin", "wrong"));
        }

        private static MySQLCNASDataOperationByWeb WebOperation(string strUrl)
        {
            // The URL is set only while the operation is constructed and is restored in finally,
            // so other tests see the saved value. This relies on the constructor taking the URL at
            // that moment.
            string strSaved = GlobalCommonOperation.strWebApiUrl;
            GlobalCommonOperation.strWebApiUrl = strUrl;
            try
            {
                return new MySQLCNASDataOperationByWeb();
            }
            finally
            {
                GlobalCommonOperation.strWebApiUrl = strSaved;
            }
        }

        [Fact]
        public void MySqlTargetThroughTheWebApiStandIn()
        {
            CreateTargetTable("mysql");
            DataBaseInfo dataBase = TestDatabases.Target("mysql");
            // The server connects with its own DataBaseInfo and ignores the one sent, so a wrong
            // password could not fail; that check is therefore passed as null. HttpListener needs
            // the trailing slash on the prefix.
            using (new CnasSyncWebApi.CnasSyncServer("http://127.0.0.1:18765/", dataBase))
                CheckEveryCall(WebOperation("http://127.0.0.1:18765"), dataBase, null);
        }

        [Fact]
        public void WebApiUnreachableGivesDefaults()
        {
            // Nothing is expected to listen on port 1, so every call fails. Booleans come back
            // false, tables come back with no columns, the max time is empty and the insert count
            // is 0, and SendDataToWeb keeps the failure with a message.
            MySQLCNASDataOperationByWeb operation = WebOperation("http://127.0.0.1:1");
            DataBaseInfo dataBase = TestDatabases.Target("mysql");
            Assert.False(operation.TestConnect(dataBase));
            Assert.False(operation.SendDataToWeb.IfSuccess);
            Assert.False(string.IsNullOrEmpty(operation.SendDataToWeb.ErrorMessage));
            Assert.False(operation.CheckMacMessage(dataBase, "00-11-22-33-44-55"));
            Assert.Empty(operation.GetAllCNASTablesName(dataBase).Columns);
            Assert.Empty(operation.GetCNASTablesStruct("cnas_result", dataBase).Columns);
            Assert.Empty(operation.GetCNASTableTypeLenth("cnas_result", dataBase).Columns);
            Assert.Equal("", operation.GetMaxTimeByTableName(dataBase, "cnas_result", "TestTime", "Instrument", "G1"));
            Assert.Equal(0, operation.InsertDataToCNASTable(Rows(new object[] { "S1", 1m, null, "G1@A", "r" }), dataBase, Mappings(), "Instrument"));
            Assert.Empty(operation.GetLoginNameByPwd(dataBase, "admin", "pw1").Columns);
            Assert.Empty(operation.GetTableData(dataBase, "SELECT 1").Columns);
            Assert.False(operation.InsertTableData(dataBase, "DELETE FROM SyncMac"));
        }
    }
}
