/*
 * Reads FoxPro .dbf tables, delimited text files and Access databases through InstrumentDataFact
 * with a start date of 2024-01-03, and each test chooses the date column. WriteDbf assembles a
 * .dbf byte by byte so that field types and the code page can be controlled. WriteAccess makes
 * SQLite files that the ODBC connection string from the Access config opens. As with the other
 * sources, each test saves a format config for single-file or folder mode and writes its files. It
 * then checks all rows, the rows left after date filtering, and table structure.
 */
using CnasSynchrousModel;
using Mono.Data.Sqlite;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ZenveRex.Tests
{
    public class FoxProTextAccessTests
    {
        /// <summary>
        /// strDateColumn picks the column the date filter reads, so one file can be filtered by a
        /// date-typed column or a text column.
        /// </summary>
        private static InstrumentData Source(DataSourceType type, string strPath, string strDateColumn, string strTable = "lab")
        {
            InstrumentDataSourceInfo info = new InstrumentDataSourceInfo { InstrumentDataSourceType = type, Path = TestFiles.Windows(strPath) };
            return InstrumentDataFact.CreateInstrumentDataSource(info, strTable, strDateColumn, "2024-01-03");
        }

        /// <summary>
        /// Sorted as strings so that assertions ignore read order.
        /// </summary>
        private static string[] Column(DataTable dt, string strColumn)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r[strColumn].ToString()).OrderBy(s => s).ToArray();
        }

        /// <summary>A .dbf table with fields SampleNo C, Mad N, TestDate D, TestTime C, Flag L, Cnt I, Stamp T.</summary>
        private static void WriteDbf(string strPath, params string[][] rows)
        {
            // Each tuple is a name, a type code and a width in bytes. The header takes 32 bytes,
            // plus 32 per field, plus one terminator, so seven fields give 33 + 224 = 257. A
            // record is one flag byte plus the widths: 1 + 10 + 6 + 8 + 14 + 1 + 4 + 8 = 52.
            var fields = new[] { Tuple.Create("SampleNo", 'C', 10), Tuple.Create("Mad", 'N', 6), Tuple.Create("TestDate", 'D', 8),
                Tuple.Create("TestTime", 'C', 14), Tuple.Create("Flag", 'L', 1), Tuple.Create("Cnt", 'I', 4), Tuple.Create("Stamp", 'T', 8) };
            using (BinaryWriter writer = new BinaryWriter(File.Create(strPath)))
            {
                // Four leading header bytes, then the record count as a 4-byte int, then the
                // header and record lengths as 2-byte values; the 20 zero bytes fill the header
                // out to 32 bytes.
                writer.Write(new byte[] { 0x30, 124, 1, 1 });
                writer.Write(rows.Length);
                writer.Write((short)(33 + 32 * fields.Length));
                writer.Write((short)(1 + fields.Sum(f => f.Item3)));
                writer.Write(new byte[20]);
                foreach (var field in fields)
                {
                    // Each field descriptor is 32 bytes: an 11-byte zero-padded name, the type
                    // code, 4 zero bytes, the width and 15 zero bytes.
                    writer.Write(Encoding.ASCII.GetBytes(field.Item1.PadRight(11, '\0')));
                    writer.Write((byte)field.Item2);
                    writer.Write(new byte[4]);
                    writer.Write((byte)field.Item3);
                    writer.Write(new byte[15]);
                }
                // 0x0D ends the field descriptors.
                writer.Write((byte)0x0D);
                foreach (string[] row in rows)
                {
                    // The record's flag byte is a space. The five text-valued fields from row
                    // follow, right-aligned to their widths by PadLeft, so row must hold at least
                    // five strings.
                    writer.Write((byte)' ');
                    for (int i = 0; i < 5; i++)
                        writer.Write(Encoding.ASCII.GetBytes(row[i].PadLeft(fields[i].Item3)));
                    // Cnt is written as the binary int 7 and Stamp as two 4-byte ints, the same in
                    // every row.
                    writer.Write(7);
                    writer.Write(2460315); // 2024-01-05
                    writer.Write(30600000); // 08:30:00
                }
            }
        }

        [Fact]
        public void FoxProSingleFileByDateAndStructure()
        {
            using (TestFiles files = new TestFiles("FoxProFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new FoxProFormatConfig { ReadFoxProFileMode = "0", FoxProFileDateColumnFormat = "yyyyMMddHHmmss" }, "FoxProFormatConfig.xml");
                WriteDbf(files.File("a.dbf"), new[] { "S1", "1.50", "20231231", "20231231080000", "T" }, new[] { "S2", "2.25", "20240105", "20240106083000", "F" });

                DataTable all = Source(DataSourceType.FoxPro, files.File("a.dbf"), "TestDate").GetInstrumentData().Values.Single();
                Assert.Equal(new object[] { "S2", 2.25m, new DateTime(2024, 1, 5), "20240106083000", false, 7, new DateTime(2024, 1, 5, 8, 30, 0) }, all.Rows[1].ItemArray);
                Assert.Equal(new[] { "S2" }, Column(Source(DataSourceType.FoxPro, files.File("a.dbf"), "TestDate").GetInstrumentDataByDate(), "SampleNo"));
                Assert.Equal(new[] { "2024-01-06 08:30:00" }, Column(Source(DataSourceType.FoxPro, files.File("a.dbf"), "TestTime").GetInstrumentDataByDate(), "TestTime"));
                DataTable structure = Source(DataSourceType.FoxPro, files.File("a.dbf"), "TestDate").GetInstrumentDataStruct();
                // The structure keeps all seven columns but no rows.
                Assert.Equal(7, structure.Columns.Count);
                Assert.Empty(structure.Rows);

                // Header byte 29 marks code page 936; the first SampleNo becomes "张伟" in it.
                byte[] data = File.ReadAllBytes(files.File("a.dbf"));
                data[29] = 0x7A;
                // The header is 257 bytes and each record starts with its flag byte, so the first
                // SampleNo field begins at 258. S1 sits in the last two of its ten left-padded
                // bytes, and the four bytes written at field offset 6 fill bytes 6 to 9, replacing
                // it.
                Encoding.GetEncoding(936).GetBytes("张伟").CopyTo(data, 257 + 1 + 6);
                File.WriteAllBytes(files.File("a.dbf"), data);
                Assert.Equal("张伟", Source(DataSourceType.FoxPro, files.File("a.dbf"), "TestDate").GetInstrumentData().Values.Single().Rows[0]["SampleNo"]);
            }
        }

        /// <summary>
        /// Two of the three files carry today's date, so the result holds two entries. Filtering on
        /// TestDate keeps S1 and S2 and drops S0 (20240101), and the 20000101 file never
        /// contributes.
        /// </summary>
        [Fact]
        public void FoxProFolderMergesTodaysFiles()
        {
            using (TestFiles files = new TestFiles("FoxProFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new FoxProFormatConfig { ReadFoxProFileMode = "1", FoxProFileNameFormat = "yyyyMMdd" }, "FoxProFormatConfig.xml");
                WriteDbf(files.File(TestFiles.Today + "a.dbf"), new[] { "S1", "1", "20240105", "", "T" });
                WriteDbf(files.File(TestFiles.Today + "b.dbf"), new[] { "S2", "1", "20240106", "", "T" }, new[] { "S0", "1", "20240101", "", "T" });
                WriteDbf(files.File("20000101a.dbf"), new[] { "OLD", "1", "20240109", "", "T" });
                InstrumentData source = Source(DataSourceType.FoxPro, files.Dir, "TestDate");
                Assert.Equal(2, source.GetInstrumentData().Count);
                Assert.Equal(new[] { "S1", "S2" }, Column(source.GetInstrumentDataByDate(), "SampleNo"));
            }
        }

        /// <summary>
        /// NormalFileStartLineIndex 1 skips the title line, so the second line supplies the column
        /// names. With IfCustomCreateDateColumn 0 a CreateDate column is appended. The date filter
        /// keeps S2 unchanged and rewrites S3's 20240106083000 as 2024-01-06 08:30:00.
        /// </summary>
        [Fact]
        public void TextWithHeaderLineStartIndexAndCreateDate()
        {
            using (TestFiles files = new TestFiles("NormalFileFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new NormalFileFormatConfig { ReadNormalFileMode = "0", NormalFileSuffix = ".txt", NormalFileDataMode = "0", NormalFileSplitType = ",",
                    NormalFileStartLineIndex = "1", NormalFileDateColumnFormat = "yyyyMMddHHmmss", IfCustomCreateDateColumn = "0" }, "NormalFileFormatConfig.xml");
                File.WriteAllText(files.File("a.txt"), "Moisture report\nSampleNo,TestTime\nS1,2023-12-31 08:00:00\nS2,2024-01-05 08:00:00\nS3,20240106083000\n");
                // The last write time is set so that the CreateDate value can be asserted exactly.
                File.SetLastWriteTime(files.File("a.txt"), new DateTime(2024, 3, 11, 18, 0, 0));
                InstrumentData source = Source(DataSourceType.TXT, files.File("a.txt"), "TestTime");

                // Text data is keyed TXT, not by the lab name that was passed in.
                DataTable all = source.GetInstrumentData()["TXT"];
                Assert.Equal(new[] { "SampleNo", "TestTime", "CreateDate" }, all.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(3, all.Rows.Count);
                // The instrument file's time, not the time of its copy in Cache.
                Assert.Equal("2024-03-11 18:00:00", all.Rows[0]["CreateDate"]);
                Assert.Equal(new[] { "2024-01-05 08:00:00", "2024-01-06 08:30:00" }, Column(source.GetInstrumentDataByDate(), "TestTime"));
                // The name any still gives the file's three columns, so the table name plays no
                // part here.
                Assert.Equal(3, source.GetInstrumentDataStruct("any").Columns.Count);
            }
        }

        /// <summary>
        /// NormalFileDataMode 1 reads without a header line, so columns are named Column1, Column2
        /// and so on: three of them for lines of three and two fields. Column2 is the date column
        /// here, so S2 at 2024-01-01 drops out.
        /// </summary>
        [Fact]
        public void TextWithoutHeaderNamesColumns()
        {
            using (TestFiles files = new TestFiles("NormalFileFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new NormalFileFormatConfig { ReadNormalFileMode = "0", NormalFileSuffix = ".txt", NormalFileDataMode = "1", NormalFileSplitType = "\t",
                    NormalFileStartLineIndex = "0", IfCustomCreateDateColumn = "1" }, "NormalFileFormatConfig.xml");
                File.WriteAllText(files.File("b.txt"), "S1\t2024-01-05\tx\nS2\t2024-01-01\n");
                DataTable dt = Source(DataSourceType.TXT, files.File("b.txt"), "Column2").GetInstrumentDataByDate();
                Assert.Equal(new[] { "Column1", "Column2", "Column3" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { "S1" }, Column(dt, "Column1"));
            }
        }

        /// <summary>A SQLite file standing in for an Access one, with the catalog view the service reads.</summary>
        private static void WriteAccess(string strPath, params string[] rows)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + strPath))
            {
                connection.Open();
                // The view lists every table in sqlite_master with Type 1 and Flags 0, so both lab
                // and other come back as keys.
                foreach (string sql in new[] { "CREATE TABLE lab (SampleNo TEXT, TestTime TEXT)", "CREATE TABLE other (Code TEXT)",
                    "CREATE VIEW MSysObjects AS SELECT name AS Name, 1 AS Type, 0 AS Flags FROM sqlite_master WHERE type = 'table'" }
                    .Concat(rows.Select(r => "INSERT INTO lab VALUES (" + r + ")")))
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// AccessFileVersion serves as the ODBC connection string, with {0} taking the file path,
        /// so an SQLite ODBC driver opens these files. Mode 0 reads only today's a.mdb and keeps
        /// S2; mode 1 reads both of today's files and merges S3 in. Neither mode reads the 20000101
        /// file.
        /// </summary>
        [Theory]
        [InlineData("0")]
        [InlineData("1")]
        public void AccessThroughOdbc(string strMode)
        {
            using (TestFiles files = new TestFiles("AccessFormatConfig.xml"))
            {
                FileOperation.SaveFormatConfigData(new AccessFormatConfig { ReadAccessFileMode = strMode, AccessSuffix = ".mdb", AccessFileNameFormat = "yyyyMMdd",
                    AccessFileVersion = "Driver=SQLite3;Database={0};", AccessFileDateColumnFormat = "yyyy-MM-dd HH:mm:ss" }, "AccessFormatConfig.xml");
                WriteAccess(files.File(TestFiles.Today + "a.mdb"), "'S1', '2023-12-31 08:00:00'", "'S2', '2024-01-05 08:00:00'");
                WriteAccess(files.File(TestFiles.Today + "b.mdb"), "'S3', '2024-01-07 08:00:00'");
                WriteAccess(files.File("20000101a.mdb"), "'OLD', '2024-01-09 08:00:00'");
                InstrumentData source = Source(DataSourceType.Access, strMode == "0" ? files.File(TestFiles.Today + "a.mdb") : files.Dir, "TestTime");

                Assert.Equal(new[] { "lab", "other" }, source.GetInstrumentData().Keys.OrderBy(k => k));
                Assert.Equal(strMode == "0" ? new[] { "S2" } : new[] { "S2", "S3" }, Column(source.GetInstrumentDataByDate(), "SampleNo"));
                // With no table name the structure is lab's two columns.
                Assert.Equal(2, source.GetInstrumentDataStruct().Columns.Count);
                Assert.Equal("Code", source.GetInstrumentDataStruct("other").Columns[0].ColumnName);
            }
        }
    }
}
