/*
 * Reads and writes the local SQLite tables through LocalDB, which opens a fresh connection for
 * each query or command. Every SQL text uses @-named placeholders, and the values follow in the
 * same call as flat name, value pairs written without the @. Laboratory tests are all read through
 * one shared reader that fixes the row order.
 */
using CnasLocalIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SyncLocalDAL
{
    public class InstrumentInfoDAL : IInstrument
    {
        public List<SyncInstrumentItemInfo> GetAllInstruments()
        {
            // InstruType is stored as an integer and cast straight to InstrumentType, so a number
            // with no matching enum member still yields a value rather than failing.
            return LocalDB.Query("SELECT GUID, Code, InstruType FROM SyncInstrument ORDER BY Code").Rows.Cast<DataRow>()
                .Select(dr => new SyncInstrumentItemInfo { GUID = dr["GUID"].ToString(), Code = dr["Code"].ToString(), InstruType = (InstrumentType)Convert.ToInt32(dr["InstruType"]) })
                .ToList();
        }
    }

    public class UpLoadRecordDAL : IUpLoadRecord
    {
        public int InsertUpLoadRecord(UpLoadRecord record)
        {
            return LocalDB.Execute("INSERT INTO UpLoadRecord (InstrumentCode, TableName, UpLoadCount, UpLoadTime, Message) VALUES (@code, @table, @count, @time, @msg)",
                "code", record.InstrumentCode, "table", record.TableName, "count", record.UpLoadCount, "time", record.UpLoadTime, "msg", record.Message);
        }
    }

    public class LaboratoryTestDAL : ILaboratoryTest
    {
        private const string SelectSql = "SELECT ID, SampleNo, TestType, TestValue, TestDate, IfUpLoad FROM LaboratoryTest";

        /// <summary>
        /// Appends ORDER BY TestDate, ID to the given text, so a caller passes a statement that
        /// ends with its table name or its WHERE clause and never adds its own ORDER BY. Rows come
        /// back sorted by TestDate as text, with ID breaking ties.
        /// </summary>
        private static List<LaboratoryTest> Read(string strSql, params object[] nameValues)
        {
            return LocalDB.Query(strSql + " ORDER BY TestDate, ID", nameValues).Rows.Cast<DataRow>().Select(dr => new LaboratoryTest
            {
                ID = dr["ID"].ToString(),
                SampleNo = dr["SampleNo"].ToString(),
                TestType = dr["TestType"].ToString(),
                TestValue = dr["TestValue"].ToString(),
                TestDate = dr["TestDate"].ToString(),
                IfUpLoad = Convert.ToInt32(dr["IfUpLoad"])
            }).ToList();
        }

        public List<LaboratoryTest> GetAllLaboratoryTests()
        {
            return Read(SelectSql);
        }

        /// <summary>Keys TestType, StartDate and EndDate, each used when present.</summary>
        public List<LaboratoryTest> GetLaboratoryTestsByTypeAndDate(Dictionary<string, string> dict)
        {
            // Starting from 1 = 1 lets each filter be joined with AND even when the dictionary
            // holds none of the keys, which then gives every row. For a dictionary holding
            // TestType and EndDate, the clause becomes 1 = 1 AND TestType = @TestType AND TestDate
            // <= @EndDate, bound with the pairs TestType and EndDate and their values; any other
            // key is ignored.
            List<string> lstWhere = new List<string> { "1 = 1" };
            List<object> nameValues = new List<object>();
            // TestDate is a TEXT column, so the date bounds compare as strings.
            foreach (string[] filter in new[] { new[] { "TestType", "TestType =" }, new[] { "StartDate", "TestDate >=" }, new[] { "EndDate", "TestDate <=" } })
            {
                if (!dict.ContainsKey(filter[0])) continue;
                lstWhere.Add(filter[1] + " @" + filter[0]);
                nameValues.AddRange(new object[] { filter[0], dict[filter[0]] });
            }
            return Read(SelectSql + " WHERE " + string.Join(" AND ", lstWhere), nameValues.ToArray());
        }

        public List<LaboratoryTest> GetLaboratoryTestsByNoUpLoad()
        {
            return Read(SelectSql + " WHERE IfUpLoad = 0");
        }

        public int InsertLaboratory(LaboratoryTest laboratory)
        {
            return LocalDB.Execute("INSERT INTO LaboratoryTest (ID, SampleNo, TestType, TestValue, TestDate, IfUpLoad) VALUES (@id, @no, @type, @value, @date, @up)", Values(laboratory));
        }

        public int UpdateLaboratory(LaboratoryTest laboratory)
        {
            return LocalDB.Execute("UPDATE LaboratoryTest SET SampleNo = @no, TestType = @type, TestValue = @value, TestDate = @date, IfUpLoad = @up WHERE ID = @id", Values(laboratory));
        }

        public int DeleteLaboratory(LaboratoryTest laboratory)
        {
            return LocalDB.Execute("DELETE FROM LaboratoryTest WHERE ID = @id", "id", laboratory.ID);
        }

        /// <summary>
        /// The names match the placeholders of both the insert and the update. The update binds id
        /// for its WHERE clause and returns 0 when no row has that ID.
        /// </summary>
        private static object[] Values(LaboratoryTest laboratory)
        {
            return new object[] { "id", laboratory.ID, "no", laboratory.SampleNo, "type", laboratory.TestType, "value", laboratory.TestValue, "date", laboratory.TestDate, "up", laboratory.IfUpLoad };
        }
    }
}
