/*
 * Saves settings through FileOperation and reads them back: database connection settings, the
 * instrument list with its mappings, balance data, format and system configuration XML, and the
 * operation password. The database and password settings live in .mes files under Data whose
 * contents are not plain text. Tests that overwrite shipped configuration read it first and write
 * it back in a finally block, because later tests read the same files.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ZenveRex.Tests
{
    public class FileOperationTests
    {
        [Fact]
        public void DatabaseSettingsRoundTrip()
        {
            DataBaseInfo cnas = new DataBaseInfo { DBHost = "h1", DBName = "cnas", DBUser = "u", DBPwd = "p", DBPort = "3306" };
            Assert.True(FileOperation.SaveLocalCnasDB(cnas));
            Assert.Equal("cnas", FileOperation.GetLocalCnasDB().DBName);
            // A save that fails says so.
            Assert.False(FileOperation.SaveLocalCnasDB(null));
            // The file holds cipher text, not the settings.
            Assert.DoesNotContain("cnas", File.ReadAllText(Path.Combine(FileHelper.getBasePath(), "Data", "SyncCnasDataBase.mes")));

            // The platform settings go to their own store, separate from the CNAS one saved above.
            Assert.True(FileOperation.SaveLocalPlatDB(new DataBaseInfo { DBHost = "h2", DBName = "plat" }));
            Assert.Equal("h2", FileOperation.GetLocalPlatFormDB().DBHost);
        }

        [Fact]
        public void InstrumentListAndBalanceDataRoundTrip()
        {
            SyncInstrumentItemInfo item = new SyncInstrumentItemInfo { GUID = "g1", Code = "M1", InstruType = InstrumentType.Moisture, DrasalixInstrumentColumn = "Instrument" };
            item.LstSyncPramas.Add(new SyncParamasInfo { SourceField = "SerialNumber", TargetField = "SampleNo", IfPrimaryKey = true });
            // The nested mapping and its IfPrimaryKey flag survive the round trip, not only the
            // top-level fields.
            Assert.True(FileOperation.SaveLocalSyncInStrumentData(new List<SyncInstrumentItemInfo> { item }));
            List<SyncInstrumentItemInfo> lst = FileOperation.GetLocalSyncInStrumentData();
            Assert.Equal("M1", Assert.Single(lst).Code);
            Assert.True(lst[0].LstSyncPramas[0].IfPrimaryKey);

            // Balance settings round-trip too, including the integer BaudRate.
            Assert.True(FileOperation.SaveLocalBalanceData(new List<SyncBalanceItem> { new SyncBalanceItem { Code = "B1", PortName = "COM3", BaudRate = 9600 } }));
            Assert.Equal(9600, Assert.Single(FileOperation.GetLocalBalanceData()).BaudRate);
        }

        [Fact]
        public void FormatConfigRoundTrip()
        {
            // The shipped file reads with ReadSqliteFileMode 0; it is kept so the finally block
            // can restore it.
            SqliteFormatConfig shipped = FileOperation.GetFormatConfigData<SqliteFormatConfig>("SqliteFormatConfig.xml");
            Assert.Equal("0", shipped.ReadSqliteFileMode);
            try
            {
                Assert.True(FileOperation.SaveFormatConfigData(new SqliteFormatConfig { ReadSqliteFileMode = "1", AutoSql = "select 1" }, "SqliteFormatConfig.xml"));
                Assert.Equal("select 1", FileOperation.GetFormatConfigData<SqliteFormatConfig>("SqliteFormatConfig.xml").AutoSql);
            }
            finally
            {
                FileOperation.SaveFormatConfigData(shipped, "SqliteFormatConfig.xml");
            }
        }

        [Fact]
        public void SystemSettingsShipWithDefaultsAndRoundTrip()
        {
            SystemFormatConfig shipped = FileOperation.GetSystemFormatConfigData();
            // Asserts the shipped defaults before any save changes them.
            Assert.Equal(new[] { "MYSQL", "0", "", "0" }, new[] { shipped.TargetDbType, shipped.StartWebApi, shipped.WebApiUrl, shipped.StartGeneralVersion });
            try
            {
                // Saved under the name SystemFormatConfig, which GetSystemFormatConfigData reads
                // back without being given a name.
                Assert.True(FileOperation.SaveSystemFormatConfigData(new SystemFormatConfig { TargetDbType = "POSTGRESQL", WebApiUrl = "http://localhost:5000/" }, "SystemFormatConfig"));
                Assert.Equal("http://localhost:5000/", FileOperation.GetSystemFormatConfigData().WebApiUrl);
            }
            finally
            {
                FileOperation.SaveSystemFormatConfigData(shipped, "SystemFormatConfig");
            }
        }

        [Fact]
        public void OperationPasswordFallsBackToInitialOne()
        {
            // With the file deleted, the getter returns the initial password and creates the file.
            // A null save returns false and keeps the previous password. Contents that are not
            // cipher text make the getter fall back to the initial password again.
            string strFile = Path.Combine(FileHelper.getBasePath(), "Data", "SyncOperationPwd.mes");
            File.Delete(strFile);
            Assert.Equal("123456", FileOperation.GetLocalOperationPwd());
            Assert.True(File.Exists(strFile));
            Assert.True(FileOperation.SaveLocalOperationPwd("abc"));
            Assert.Equal("abc", FileOperation.GetLocalOperationPwd());
            Assert.False(FileOperation.SaveLocalOperationPwd(null));
            Assert.Equal("abc", FileOperation.GetLocalOperationPwd());
            File.WriteAllText(strFile, "not cipher text");
            Assert.Equal("123456", FileOperation.GetLocalOperationPwd());
            // Removing the file again leaves later reads on the initial password, as the first
            // step showed.
            File.Delete(strFile);
        }
    }
}
