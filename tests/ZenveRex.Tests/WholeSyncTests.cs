/*
 * Runs one whole sync from a MySQL source table into the cnas_result target. The flow reads rows
 * after the cut-off, maps them into the target structure with DrasalixInsertOperation, and finds
 * rows that break the target's column limits. It then removes those rows, inserts the rest, and
 * reads the latest time back. The target table and the mappings come from CnasTargetTests.
 */
using CnasSynchrousModel;
using System.Data;
using System.Linq;
using Xunit;

namespace ZenveRex.Tests
{
    public class WholeSyncTests
    {
        [Fact]
        public void SyncFromMariaDbSourceToMariaDbTarget()
        {
            CnasTargetTests.CreateTargetTable("mysql");
            // OLD predates the cut-off. Three of the other rows carry the values that the checks
            // below flag: an over-long sample number, 1234.5 and 1.234.
            TestDatabases.Execute("mysql", "zr_source",
                "DROP TABLE IF EXISTS sync_source",
                "CREATE TABLE sync_source (SampleNo VARCHAR(30), Mad DECIMAL(8,3), TestTime DATETIME)",
                "INSERT INTO sync_source VALUES ('OLD', 1, '2024-01-01 08:00:00'), ('S2', 2.5, '2024-01-05 08:00:00'), ('S3', 3.25, '2024-01-09 10:30:00'), "
                + "('样品编号太长了样品编号太长了', 1, '2024-01-06 08:00:00'), ('S4', 1234.5, '2024-01-06 08:00:00'), ('S5', 1.234, '2024-01-06 08:00:00')");
            DataBaseInfo target = TestDatabases.Target("mysql");
            SyncInstrumentItemInfo item = new SyncInstrumentItemInfo
            {
                GUID = "G7", Code = "M7", InstruType = InstrumentType.Moisture, DrasalixInstrumentColumn = "Instrument",
                SyncTargetDBInfo = target, LstSyncPramas = CnasTargetTests.Mappings()
            };
            ICnasDataOperation operation = CnasDataOperationFact.CnasDataOperation();
            DrasalixInsertOperation insertOperation = new DrasalixInsertOperation { syncInstrumentItem = item };

            DataTable source = InstrumentDataFact.CreateInstrumentDataSource(TestDatabases.Source(DataSourceType.MySQLServer), "sync_source", "TestTime", "2024-01-03").GetInstrumentDataByDate();
            // Only OLD is older than the cut-off, so five of the six rows are read.
            Assert.Equal(5, source.Rows.Count);
            DataTable dtTarget = operation.GetCNASTablesStruct("cnas_result", target);
            // An empty string means the mapping succeeded, and dtTarget is filled through ref.
            Assert.Equal("", insertOperation.CreateInputData(source, ref dtTarget));

            string strError = "";
            insertOperation.CheckInsertDataFormat(dtTarget, ref strError);
            // The format check reports the offending rows through the ref string instead of
            // throwing.
            Assert.StartsWith("数据不满足上传条件", strError);
            CnasDataCheck check = new CnasDataCheck { DtReadyInsert = dtTarget, TargetDataBase = target, StrTableName = "cnas_result" };
            check.CheckData();
            // CnasDataCheck names the exact values that break the target's columns, compared
            // against the target database.
            Assert.Equal(new[] { "样品编号太长了样品编号太长了", "1234.5", "1.234" }, check.LstIllegalMsg.Select(m => m.ColumnValue.ToString()));

            // ToList takes a snapshot first, because removing rows while enumerating the
            // collection would throw. Only S2 and S3 remain.
            foreach (DataRow dr in dtTarget.Rows.Cast<DataRow>().Where(r => r["SampleNo"].ToString().Length > 2 || r["SampleNo"].ToString() == "S4" || r["SampleNo"].ToString() == "S5").ToList())
                dtTarget.Rows.Remove(dr);
            strError = "";
            insertOperation.CheckInsertDataFormat(dtTarget, ref strError);
            Assert.Equal("", strError);

            // Two rows are inserted, using the item's mappings, its instrument column and its
            // fixed values.
            Assert.Equal(2, operation.InsertDataToCNASTable(dtTarget, target, item.LstSyncPramas, item.DrasalixInstrumentColumn, item.lstFixedValue));
            // The maximum is taken only over rows whose Instrument column holds G7, and it is S3's
            // time.
            Assert.Equal("2024-01-09 10:30:00", operation.GetMaxTimeByTableName(target, "cnas_result", "TestTime", "Instrument", "G7"));
        }
    }
}
