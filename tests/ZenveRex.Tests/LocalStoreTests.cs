/*
 * Exercises the local SQLite store through the BLL classes: the instrument list, the upload-record
 * log, and laboratory test records with their add, update and delete operations and queries. The
 * Execute helper first makes the BLL create the store, then opens SyncLocal.db directly and runs
 * raw SQL to reset tables. All tests share that one file, so each test clears what it reads before
 * asserting.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ZenveRex.Tests
{
    public class LocalStoreTests
    {
        private static void Execute(params string[] statements)
        {
            new InstrumentInfoBLL().GetSyncInstrumentItemInfos(); // creates the store and its tables
            // The raw statements only change what the BLL returns if this is the file the BLL
            // itself reads, and the assertions below depend on that.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(FileHelper.getBasePath(), "Data", "SyncLocal.db")))
            {
                connection.Open();
                foreach (string statement in statements)
                    using (SqliteCommand command = new SqliteCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void InstrumentsAndUploadRecords()
        {
            // The third column holds the instrument type as its enum number, so S1 stored with 2
            // is read back as Sulfur.
            Execute("DELETE FROM SyncInstrument", "INSERT INTO SyncInstrument VALUES ('g1', 'M1', 1), ('g2', 'S1', 2)");
            List<SyncInstrumentItemInfo> lst = new InstrumentInfoBLL().GetSyncInstrumentItemInfos();
            // The list comes back in insertion order: M1, then S1.
            Assert.Equal(new[] { "M1", "S1" }, lst.Select(i => i.Code));
            Assert.Equal(InstrumentType.Sulfur, lst[1].InstruType);

            // A return of 1 means one upload record row was written.
            Assert.Equal(1, new UpLoadRecordBLL().AddRecordToDatabase(new UpLoadRecord { InstrumentCode = "M1", TableName = "cnas_result", UpLoadCount = 3, UpLoadTime = "2024-01-05 08:00:00" }));
        }

        private static LaboratoryTest Test(string strId, string strType, string strDate, string strOperation, int iUpLoad = 0)
        {
            // SampleNo is derived from the ID, and IfUpLoad defaults to 0, meaning not yet
            // uploaded.
            return new LaboratoryTest { ID = strId, SampleNo = "N" + strId, TestType = strType, TestValue = "1.5", TestDate = strDate, IfUpLoad = iUpLoad, OperationType = strOperation };
        }

        [Fact]
        public void LaboratoryTestsAreSavedAndQueried()
        {
            // Dropping the table makes the saves below start from nothing, so the BLL must create
            // the table again.
            Execute("DROP TABLE LaboratoryTest");
            LaboratoryTestBLL bll = new LaboratoryTestBLL();
            ReturnValue<LaboratoryTest> result = bll.SaveLaboratoryData(new List<LaboratoryTest>
            {
                Test("1", "Mad", "2024-01-01", "add"), Test("2", "Mad", "2024-01-05", "Add", 1), Test("3", "Aad", "2024-01-07", "add"),
                Test("4", "Mad", "2024-01-09", null)
            });
            // Both "add" and "Add" count as inserts, so the operation match ignores case. Record
            // 4, with a null operation, is skipped, giving 3.
            Assert.Equal("成功插入3条化验数据，更新0条化验数据，删除0条化验数据", result.StrMsg);

            LaboratoryTest changed = Test("3", "Mad", "2024-01-08", "update");
            result = bll.SaveLaboratoryData(new List<LaboratoryTest> { changed, Test("1", "Mad", "", "delete") });
            // Record 3 is rewritten with type Mad and a later date, and record 1 is deleted.
            Assert.Equal("成功插入0条化验数据，更新1条化验数据，删除1条化验数据", result.StrMsg);
            Assert.Equal("成功插入1条化验数据，更新0条化验数据，删除0条化验数据", bll.SaveLaboratoryData(Test("5", "Aad", "2024-01-10", "add")).StrMsg);
            Assert.Equal("成功插入0条化验数据，更新0条化验数据，删除0条化验数据", bll.SaveLaboratoryData(Test("6", "Aad", "2024-01-10", null)).StrMsg);
            // Adding ID 5 a second time yields an error message instead of a count.
            Assert.NotNull(bll.SaveLaboratoryData(Test("5", "Aad", "2024-01-10", "add")).StrErrorMsg);
            // A null ID fails on the table's ID column, and that column's name appears in the
            // error text.
            Assert.Contains("LaboratoryTest.ID", bll.SaveLaboratoryData(Test(null, "Aad", "2024-01-10", "add")).StrErrorMsg);

            // Record 1 was deleted and record 4 never saved, so the Mad records are 2 and the
            // updated 3.
            Assert.Equal(new[] { "2", "3" }, bll.GetLaboratoryTestDataByTypeAndDate(new Dictionary<string, string> { { "TestType", "Mad" } }).Select(t => t.ID));
            // Record 2 falls before StartDate and record 3 lies between the bounds, so only 3
            // matches.
            Assert.Equal(new[] { "3" }, bll.GetLaboratoryTestDataByTypeAndDate(new Dictionary<string, string> { { "TestType", "Mad" }, { "StartDate", "2024-01-06" }, { "EndDate", "2024-01-09" } }).Select(t => t.ID));
            // Record 2 was saved with IfUpLoad 1, which leaves 3 and 5 as not uploaded.
            Assert.Equal(new[] { "3", "5" }, bll.GetLaboratoryTestDataByNoUpLoad().Select(t => t.ID));
            Assert.Equal(3, bll.GetLaboratoryTestData().Count);
        }
    }
}
