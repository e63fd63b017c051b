/*
 * Builds SQLite and Excel instrument sources through InstrumentDataFact, with date column TestTime
 * and start date 2024-01-03, and checks three reads. GetInstrumentData returns every row keyed by
 * table. GetInstrumentDataByDate drops rows dated before the start and rewrites the dates it
 * keeps. GetInstrumentDataStruct returns column layouts. Each test first saves the format config
 * that selects single-file or folder mode and the date and file-name formats, then writes its
 * files into a TestFiles folder. In folder mode only files named with today's date are read, and
 * their same-named tables are merged. The last tests cover field descriptions from shipped
 * workbooks and copying instrument files into Cache.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace ZenveRex.Tests
{
    public class FileSourceTests
    {
        /// <summary>
        /// Every source here uses TestTime as the date column and 2024-01-03 as the start; strTable
        /// names the table or sheet to filter.
        /// </summary>
        private static InstrumentData Source(DataSourceType type, string strPath, string strTable = "lab", PathType pathType = PathType.Local)
        {
            InstrumentDataSourceInfo info = new InstrumentDataSourceInfo { InstrumentDataSourceType = type, Path = TestFiles.Windows(strPath), DsPathType = pathType, RemoteUser = "u" };
            return InstrumentDataFact.CreateInstrumentDataSource(info, strTable, "TestTime", "2024-01-03");
        }

        /// <summary>
        /// Pairs each sample with its date and sorts the pairs, so assertions don't depend on the
        /// order in which files or rows are read.
        /// </summary>
        private static string[] Samples(DataTable dt)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r["SampleNo"] + "=" + r["TestTime"]).OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Each row string is the SQL value list for SampleNo and TestTime, and every row gets Mad
        /// 6.12; the table other exists only for structure lookups by name.
        /// </summary>
        private static void WriteSqlite(string strPath, params string[] rows)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + strPath))
            {
                connection.Open();
                foreach (string sql in new[] { "CREATE TABLE lab (SampleNo TEXT, TestTime TEXT, Mad REAL)", "CREATE TABLE other (Code TEXT)" }
                    .Concat(rows.Select(r => "INSERT INTO lab VALUES (" + r + ", 6.12)")))
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// With the format yyyyMMddHHmmss, compact dates are parsed and rewritten: 20240107083000
        /// becomes 2024-01-07 08:30:00, and 20240106000000 at midnight becomes 2024-01-06 with no
        /// time. Dates already formatted pass through, and 2023-12-31 drops out before the start.
        /// </summary>
        [Fact]
        public void SqliteSingleFile()
        {
            using (TestFiles files = new TestFiles("SqliteFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new SqliteFormatConfig { ReadSqliteFileMode = "0", SqliteFileDateColumnFormat = "yyyyMMddHHmmss" }, "SqliteFormatConfig.xml");
                WriteSqlite(files.File("a.db"), "'S1', '2023-12-31 08:00:00'", "'S2', '2024-01-05 08:00:00'", "'S3', '20240106000000'", "'S4', '20240107083000'");
                InstrumentData source = Source(DataSourceType.SQLite, files.File("a.db"));

                Assert.Equal(4, source.GetInstrumentData()["lab"].Rows.Count);
                Assert.Equal(new[] { "S2=2024-01-05 08:00:00", "S3=2024-01-06", "S4=2024-01-07 08:30:00" }, Samples(source.GetInstrumentDataByDate()));
                // REAL keeps double precision.
                Assert.Equal(6.12, source.GetInstrumentData()["lab"].Rows[0]["Mad"]);
                Assert.Equal(6.12, source.GetInstrumentDataByDate().Rows[0]["Mad"]);
                // With no table name the structure is lab's three columns; naming other returns
                // that table's layout.
                Assert.Equal(3, source.GetInstrumentDataStruct().Columns.Count);
                Assert.Equal("Code", source.GetInstrumentDataStruct("other").Columns[0].ColumnName);
            }
        }

        /// <summary>
        /// In folder mode the table comes from SqliteFileTableNameFormat, so the ignored argument
        /// has no effect. Only the two files named with today's date are read, and lab merges S1,
        /// S2 and S0 into three rows while the 20000101 file is skipped. Filtering then drops S0,
        /// dated 2024-01-01.
        /// </summary>
        [Fact]
        public void SqliteFolderTakesTodaysFilesAndConfiguredTable()
        {
            using (TestFiles files = new TestFiles("SqliteFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new SqliteFormatConfig { ReadSqliteFileMode = "1", SqliteFileNameFormat = "yyyyMMdd", SqliteFileTableNameFormat = "lab" }, "SqliteFormatConfig.xml");
                WriteSqlite(files.File(TestFiles.Today + "_1.db"), "'S1', '2024-01-05 08:00:00'");
                WriteSqlite(files.File(TestFiles.Today + "_2.db"), "'S2', '2024-01-06 08:00:00'", "'S0', '2024-01-01 08:00:00'");
                WriteSqlite(files.File("20000101_1.db"), "'OLD', '2024-01-09 08:00:00'");
                InstrumentData source = Source(DataSourceType.SQLite, files.Dir, "ignored");

                Assert.Equal(3, source.GetInstrumentData()["lab"].Rows.Count);
                Assert.Equal(new[] { "S1=2024-01-05 08:00:00", "S2=2024-01-06 08:00:00" }, Samples(source.GetInstrumentDataByDate()));
            }
        }

        /// <summary>
        /// rows alternates sample and time, so it must hold an even count, and each pair goes to
        /// sheet row i / 2 + 1 below the header. A DateTime is written as a date-formatted numeric
        /// cell and anything else as text, so both kinds of date cell are exercised.
        /// </summary>
        private static void WriteWorkbook(IWorkbook workbook, string strPath, params object[] rows)
        {
            ISheet sheet = workbook.CreateSheet("lab");
            IRow header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("SampleNo");
            header.CreateCell(1).SetCellValue("TestTime");
            ICellStyle dateStyle = workbook.CreateCellStyle();
            dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm");
            for (int i = 0; i < rows.Length; i += 2)
            {
                IRow row = sheet.CreateRow(i / 2 + 1);
                row.CreateCell(0).SetCellValue(rows[i].ToString());
                ICell cell = row.CreateCell(1);
                if (rows[i + 1] is DateTime)
                {
                    cell.SetCellValue((DateTime)rows[i + 1]);
                    cell.CellStyle = dateStyle;
                }
                else
                    cell.SetCellValue(rows[i + 1].ToString());
            }
            // A second sheet, so that the workbook holds more than the lab sheet.
            workbook.CreateSheet("other").CreateRow(0).CreateCell(0).SetCellValue("Code");
            using (FileStream stream = File.Create(strPath))
                workbook.Write(stream);
        }

        /// <summary>
        /// Date cells and yyyyMMddHHmmss text come out in the same form as in the SQLite case.
        /// Structure without a name gives the two lab columns, but asking for a named sheet throws
        /// NotSupportedException.
        /// </summary>
        [Fact]
        public void ExcelSingleFile()
        {
            using (TestFiles files = new TestFiles("ExcelFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new ExcelFormatConfig { ReadExcelFileMode = "0", ExcelFileDateColumnFormat = "yyyyMMddHHmmss" }, "ExcelFormatConfig.xml");
                WriteWorkbook(new HSSFWorkbook(), files.File("a.xls"), "S1", new DateTime(2023, 12, 31, 8, 0, 0), "S2", new DateTime(2024, 1, 5, 8, 0, 0),
                    "S3", "20240106000000", "S4", "20240107083000");
                InstrumentData source = Source(DataSourceType.Excel, files.File("a.xls"));

                Assert.Equal(4, source.GetInstrumentData()["lab"].Rows.Count);
                Assert.Equal(new[] { "S2=2024-01-05 08:00:00", "S3=2024-01-06", "S4=2024-01-07 08:30:00" }, Samples(source.GetInstrumentDataByDate()));
                Assert.Equal(2, source.GetInstrumentDataStruct().Columns.Count);
                Assert.Throws<NotSupportedException>(() => source.GetInstrumentDataStruct("lab"));
            }
        }

        /// <summary>
        /// A .xls and a .xlsx from today are merged into one lab table of two rows, and the
        /// 20000101 workbook is skipped. The text 20240106083000 becomes 2024-01-06 08:30:00
        /// through ExcelFileDateColumnFormat.
        /// </summary>
        [Fact]
        public void ExcelFolderMergesTodaysXlsAndXlsx()
        {
            using (TestFiles files = new TestFiles("ExcelFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new ExcelFormatConfig { ReadExcelFileMode = "1", ExcelFileNameFormat = "yyyyMMdd", ExcelFileDateColumnFormat = "yyyyMMddHHmmss" }, "ExcelFormatConfig.xml");
                WriteWorkbook(new HSSFWorkbook(), files.File(TestFiles.Today + "a.xls"), "S1", new DateTime(2024, 1, 5, 8, 0, 0));
                WriteWorkbook(new XSSFWorkbook(), files.File(TestFiles.Today + "b.xlsx"), "S2", "20240106083000");
                WriteWorkbook(new HSSFWorkbook(), files.File("20000101a.xls"), "OLD", new DateTime(2024, 1, 9));
                InstrumentData source = Source(DataSourceType.Excel, files.Dir);

                Assert.Equal(2, source.GetInstrumentData()["lab"].Rows.Count);
                Assert.Equal(new[] { "S1=2024-01-05 08:00:00", "S2=2024-01-06 08:30:00" }, Samples(source.GetInstrumentDataByDate()));
            }
        }

        /// <summary>
        /// Keys are upper case, as SERIALNUMBER shows; for AllType the dictionary stays empty after
        /// GetFieldDescribe.
        /// </summary>
        [Fact]
        public void FieldDescriptionsComeFromShippedWorkbooks()
        {
            InstrumentDescribeZH describe = new InstrumentDescribeZH(InstrumentType.Moisture, "MoistureMeter");
            describe.GetFieldDescribe();
            Assert.Equal("流水号", describe.DictField["SERIALNUMBER"]);
            describe = new InstrumentDescribeZH(InstrumentType.AllType, "MoistureMeter");
            describe.GetFieldDescribe();
            Assert.Empty(describe.DictField);
        }

        /// <summary>
        /// The cached name joins tmp, the test folder's name and the file name without its dot,
        /// then adds the suffix passed in. Local and Host paths land on the same name. The file is
        /// deleted before each pass so that each pass proves its own copy.
        /// </summary>
        [Fact]
        public void RemoteFileCopyFlattensPathIntoCache()
        {
            using (TestFiles files = new TestFiles())
            {
                File.WriteAllText(files.File("a.txt"), "data");
                string strCached = Path.Combine(FileHelper.getBasePath(), "Cache", "tmp" + Path.GetFileName(files.Dir) + "atxt.txt");
                foreach (PathType type in new[] { PathType.Local, PathType.Host })
                {
                    File.Delete(strCached);
                    InstrumentDataSourceInfo info = new InstrumentDataSourceInfo { Path = TestFiles.Windows(files.File("a.txt")), DsPathType = type, RemoteUser = "u" };
                    new RemoteFileCopy(info).CopyFileFromRemote(".txt");
                    Assert.Equal("data", File.ReadAllText(strCached));
                }
                Assert.True(new RemoteFileCopy(new InstrumentDataSourceInfo()).Connect(@"\\host\share", "u", "p"));

                // A net.exe of the test's own, first on PATH, records the logon to the host.
                File.WriteAllText(files.File("net.exe"), "#!/bin/sh\nprintf '%s|' \"$@\" > '" + files.File("args") + "'\n");
                // Marked executable so the shell script runs when net is started by name.
                System.Diagnostics.Process.Start("chmod", "+x " + files.File("net.exe")).WaitForExit();
                string strPath = Environment.GetEnvironmentVariable("PATH");
                // Prepending the test folder puts the fake net first; the finally block restores
                // PATH whether or not the copy throws.
                Environment.SetEnvironmentVariable("PATH", files.Dir + Path.PathSeparator + strPath);
                try
                {
                    new RemoteFileCopy(new InstrumentDataSourceInfo { Path = TestFiles.Windows(files.File("a.txt")), DsPathType = PathType.Host, RemoteUser = "u", RemotePwd = "p" }).CopyFileFromRemote(".txt");
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", strPath);
                }
                // The script wrote each argument followed by |, so the logon call ends with a path
                // ending in tmp, then the password, then /User: with the user name.
                Assert.EndsWith("tmp|p|/User:u|", File.ReadAllText(files.File("args")));
            }
        }
    }
}
