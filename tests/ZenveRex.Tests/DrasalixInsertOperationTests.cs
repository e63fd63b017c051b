/*
 * Drives DrasalixInsertOperation through two entry points. CreateInputData copies source rows into
 * a prepared target table through the item's field mappings, applies the item's per-column rules
 * and fills the instrument column. CheckInsertDataFormat measures target values against a MySQL
 * table's column definitions. Source, Row, Target and Item build a nine-column string source, a
 * target whose Mad column is decimal, and an item with GUID g1, nine mappings and a single date
 * field. Each test adds rules, filters or faults on top of these. CreateInputData fills the target
 * passed by ref and reports problems through its returned message, where an empty string means
 * success.
 */
using CnasSynchrousModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace ZenveRex.Tests
{
    public class DrasalixInsertOperationTests
    {
        /// <summary>
        /// Every column is untyped, so values arrive as strings and any numeric conversion happens
        /// inside CreateInputData; each row array must hold nine values in column order.
        /// </summary>
        private static DataTable Source(params string[][] rows)
        {
            DataTable dt = new DataTable();
            foreach (string column in new[] { "SerialNumber", "Value", "Type", "Time", "Code", "Name", "Raw", "A", "B" })
                dt.Columns.Add(column);
            foreach (string[] row in rows)
                dt.Rows.Add(row);
            return dt;
        }

        /// <summary>
        /// Only serial, value and type vary; the fixed tail supplies the Time, Code, Name, Raw, A
        /// and B values that the rule cases in the first test are traced against.
        /// </summary>
        private static string[] Row(string strSerial, string strValue, string strType)
        {
            return new[] { strSerial, strValue, strType, "2024-01-05 08:30:00", "AB-CD", "1ABCDE", "1.23456", "5", "3" };
        }

        /// <summary>
        /// Mad is the one decimal column, which is what lets a non-numeric Value fail conversion;
        /// the ten string columns after Instrument receive the rule outputs.
        /// </summary>
        private static DataTable Target()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("SampleNo");
            dt.Columns.Add("Mad", typeof(decimal));
            dt.Columns.Add("TestTime");
            dt.Columns.Add("Instrument");
            foreach (string column in new[] { "Fix", "Sub", "IfCol", "ExtCol", "SplitCol", "StartEndCol", "MulCol", "DivCol", "DigitsCol", "AddCol" })
                dt.Columns.Add(column);
            return dt;
        }

        /// <summary>
        /// Only the TestTime mapping is flagged as a date field, and ExactlyOneDateFieldIsRequired
        /// flags a second one. Code and Raw each feed several target columns so that one value goes
        /// through different rules.
        /// </summary>
        private static SyncInstrumentItemInfo Item()
        {
            SyncInstrumentItemInfo item = new SyncInstrumentItemInfo { GUID = "g1", Code = "M1", DrasalixInstrumentColumn = "Instrument" };
            foreach (string[] map in new[] { new[] { "SerialNumber", "SampleNo" }, new[] { "Value", "Mad" }, new[] { "Time", "TestTime" },
                new[] { "Name", "ExtCol" }, new[] { "Code", "SplitCol" }, new[] { "Code", "StartEndCol" },
                new[] { "Raw", "MulCol" }, new[] { "Raw", "DivCol" }, new[] { "Raw", "DigitsCol" } })
                item.LstSyncPramas.Add(new SyncParamasInfo { SourceTable = "S", SourceField = map[0], TargetTable = "T", TargetField = map[1], IfDateField = map[1] == "TestTime" });
            return item;
        }

        /// <summary>
        /// Rules are matched to target columns by table T and the column name.
        /// </summary>
        private static void Rule(SyncInstrumentItemInfo item, string strColumn, MapCondition condition, string strValue)
        {
            item.lstFixedValue.Add(new CnasConditionMapValue { TableName = "T", ColumnName = strColumn, Condition = condition, Value = strValue });
        }

        /// <summary>
        /// Traced on row S001: Substr joins {SerialNumber}, the literal - and {Type} with + into
        /// S001-1. ExtSubstr {1,3} takes three characters from index 1 of 1ABCDE, giving ABC.
        /// Splitn {-,L} keeps the part of AB-CD left of the -. StartEnd {A|AB,S} gives B-CD, so
        /// only A was stripped from the start, not AB.
        /// </summary>
        [Fact]
        public void MappingsRulesAndInstrumentTagFillTheTarget()
        {
            SyncInstrumentItemInfo item = Item();
            Rule(item, "Fix", MapCondition.FIXVALUE, "F");
            Rule(item, "Sub", MapCondition.Substr, "{SerialNumber}+-+{Type}");
            Rule(item, "IfCol", MapCondition.IFThen, "IF{Type}{=}{1}THEN{Coal};IF{Type}{=}{2}THEN{Coke}");
            Rule(item, "ExtCol", MapCondition.ExtSubstr, "{1,3}");
            Rule(item, "SplitCol", MapCondition.Splitn, "{-,L}");
            Rule(item, "StartEndCol", MapCondition.StartEnd, "{A|AB,S}");
            // 1.23456 times 1000, kept to 2 digits, is 1234.56; divided by 1000 it is 0.00123456,
            // which 3 digits cut to 0.001; DecimalDigits 2 gives 1.23.
            Rule(item, "MulCol", MapCondition.MultipliedBy, "1000,2");
            Rule(item, "DivCol", MapCondition.DividedBy, "1000,3");
            Rule(item, "DigitsCol", MapCondition.DecimalDigits, "2");
            // AddSubtract reads source columns A and B even though AddCol has no mapping: 5 * 2 -
            // 3 = 7.
            Rule(item, "AddCol", MapCondition.AddSubtract, "[A][*][2]{Subtract}[B]");
            DataTable dtTarget = Target();

            string strMsg = new DrasalixInsertOperation { syncInstrumentItem = item }.CreateInputData(Source(Row("S001", "5.5", "1")), ref dtTarget);

            Assert.Equal("", strMsg);
            DataRow dr = Assert.Single(dtTarget.Rows.Cast<DataRow>());
            Assert.Equal("S001", dr["SampleNo"]);
            // Asserted as decimal 5.5m, so the string 5.5 is converted to the target column's type
            // rather than stored as text.
            Assert.Equal(5.5m, dr["Mad"]);
            Assert.Equal("2024-01-05 08:30:00", dr["TestTime"]);
            Assert.Equal("F", dr["Fix"]);
            Assert.Equal("S001-1", dr["Sub"]);
            Assert.Equal("Coal", dr["IfCol"]);
            Assert.Equal("ABC", dr["ExtCol"]);
            Assert.Equal("AB", dr["SplitCol"]);
            Assert.Equal("B-CD", dr["StartEndCol"]);
            Assert.Equal("1234.56", dr["MulCol"]);
            Assert.Equal("0.001", dr["DivCol"]);
            Assert.Equal("1.23", dr["DigitsCol"]);
            Assert.Equal("7", dr["AddCol"]);
            // The instrument column holds the item GUID, an @, then four groups of eight uppercase
            // hex digits joined by hyphens.
            string[] tag = dr["Instrument"].ToString().Split('@');
            Assert.Equal("g1", tag[0]);
            Assert.Matches("^[0-9A-F]{8}(-[0-9A-F]{8}){3}$", tag[1]);
        }

        /// <summary>
        /// With and, only S3 has a Type other than 2 and a Value over 6; S1 has 5.5 and S2 has Type
        /// 2. With or, S2 matches Type = 2 and S1 matches the RegEx: pattern ^5 against 5.5, while
        /// S3 matches neither. The surviving rows keep their source order.
        /// </summary>
        [Theory]
        [InlineData("and", "S3")]
        [InlineData("or", "S1,S2")]
        public void FilterKeepsMatchingRows(string strLink, string strExpected)
        {
            SyncInstrumentItemInfo item = Item();
            item.SourceFilter = new SourceFilterInfo { FilterConditionLinkType = strLink };
            if (strLink == "and")
            {
                item.SourceFilter.lstFilterConditions.Add(new FilterCondition { ColumnName = "Type", Algorithm = "<>", ConditionValue = "2" });
                item.SourceFilter.lstFilterConditions.Add(new FilterCondition { ColumnName = "Value", Algorithm = ">", ConditionValue = "6" });
            }
            else
            {
                item.SourceFilter.lstFilterConditions.Add(new FilterCondition { ColumnName = "Type", Algorithm = "=", ConditionValue = "2" });
                item.SourceFilter.lstFilterConditions.Add(new FilterCondition { ColumnName = "Value", Algorithm = "=", ConditionValue = "RegEx:^5" });
            }
            DataTable dtTarget = Target();

            string strMsg = new DrasalixInsertOperation { syncInstrumentItem = item }.CreateInputData(
                Source(Row("S1", "5.5", "1"), Row("S2", "7", "2"), Row("S3", "9", "3")), ref dtTarget);

            Assert.Equal("", strMsg);
            Assert.Equal(strExpected, string.Join(",", dtTarget.Rows.Cast<DataRow>().Select(r => r["SampleNo"])));
        }

        /// <summary>
        /// S1 (Type 1, Value 5.5) meets neither rule, so both columns concatenate as empty; S2 and
        /// S3 meet both the &lt;&gt; and the &gt; condition.
        /// </summary>
        [Fact]
        public void IfThenRuleUsesItsOperator()
        {
            SyncInstrumentItemInfo item = Item();
            Rule(item, "IfCol", MapCondition.IFThen, "IF{Type}{<>}{1}THEN{NotOne}");
            Rule(item, "Fix", MapCondition.IFThen, "IF{Value}{>}{6}THEN{High}");
            DataTable dtTarget = Target();

            new DrasalixInsertOperation { syncInstrumentItem = item }.CreateInputData(Source(Row("S1", "5.5", "1"), Row("S2", "7", "2"), Row("S3", "9", "3")), ref dtTarget);

            Assert.Equal(new[] { "/", "NotOne/High", "NotOne/High" }, dtTarget.Rows.Cast<DataRow>().Select(r => r["IfCol"] + "/" + r["Fix"]));
        }

        /// <summary>
        /// Needs a reachable MySQL test database. The first two rows sit at the limits.
        /// Eight-character Memo values pass both as digits and as Chinese characters, which take
        /// three bytes each in utf8mb4, so length is counted in characters. -99 and -99.25 fit
        /// DECIMAL(3,0) and DECIMAL(5,2).
        /// </summary>
        [Fact]
        public void CheckMeasuresVarcharCharactersAndDecimalDigitsOfTheTargetColumns()
        {
            TestDatabases.Execute("mysql", "zr_target", "DROP TABLE IF EXISTS check_memo", "CREATE TABLE check_memo (Memo VARCHAR(8), Cnt DECIMAL(3,0), Mad DECIMAL(5,2)) DEFAULT CHARSET=utf8mb4");
            SyncInstrumentItemInfo item = new SyncInstrumentItemInfo { SyncTargetDBInfo = TestDatabases.Target("mysql") };
            // The table name comes from this mapping's TargetTable; Cnt and Mad are checked even
            // though only Memo is mapped, which the 1.234 case depends on.
            item.LstSyncPramas.Add(new SyncParamasInfo { SourceField = "Memo", TargetTable = "check_memo", TargetField = "Memo" });
            DataTable dtTarget = new DataTable();
            foreach (string column in new[] { "Memo", "Cnt", "Mad" })
                dtTarget.Columns.Add(column);
            dtTarget.Rows.Add("12345678", "12", "1.50");
            dtTarget.Rows.Add("样品编号样品编号", "-99", "-99.25");
            string strError = "";
            new DrasalixInsertOperation { syncInstrumentItem = item }.CheckInsertDataFormat(dtTarget, ref strError);
            Assert.Equal("", strError);

            // 1.234 has three decimals against the scale of 2 in DECIMAL(5,2), and the message for
            // it uses its own wording, distinct from the length one.
            dtTarget.Rows.Add("1", "1", "1.234");
            new DrasalixInsertOperation { syncInstrumentItem = item }.CheckInsertDataFormat(dtTarget, ref strError);
            Assert.EndsWith("CNAS列名【Mad】,列值【1.234】", strError);

            // Nine characters exceed VARCHAR(8); strError carries over from the previous call, so
            // only its ending is asserted.
            dtTarget.Rows.Add("123456789", "1", "1");
            new DrasalixInsertOperation { syncInstrumentItem = item }.CheckInsertDataFormat(dtTarget, ref strError);
            Assert.EndsWith("当前列名【Memo】,列值【123456789】", strError);
        }

        /// <summary>
        /// Flagging SerialNumber as a date field as well gives two date fields. CreateInputData
        /// then returns the date-field message and adds no rows, so it needs exactly one such
        /// field.
        /// </summary>
        [Fact]
        public void ExactlyOneDateFieldIsRequired()
        {
            SyncInstrumentItemInfo item = Item();
            item.LstSyncPramas[0].IfDateField = true;
            DataTable dtTarget = Target();
            Assert.Equal("创建CNAS数据行失败，未找到日期字段。",
                new DrasalixInsertOperation { syncInstrumentItem = item }.CreateInputData(Source(Row("S1", "5.5", "1")), ref dtTarget));
            Assert.Empty(dtTarget.Rows);
        }

        /// <summary>
        /// abc cannot become a decimal for Mad. The message names the source column Value and its
        /// value. S1 stays in the target and S3 is never added, so rows written before the failure
        /// are kept.
        /// </summary>
        [Fact]
        public void ConversionErrorStopsAtTheFailingRow()
        {
            DataTable dtTarget = Target();
            string strMsg = new DrasalixInsertOperation { syncInstrumentItem = Item() }.CreateInputData(
                Source(Row("S1", "5.5", "1"), Row("S2", "abc", "1"), Row("S3", "6", "1")), ref dtTarget);
            Assert.StartsWith("发生数据转换错误，请重新配置映射字段或修改字段值。错误信息如下：列【Value】，值【abc】", strMsg);
            Assert.Equal("S1", Assert.Single(dtTarget.Rows.Cast<DataRow>())["SampleNo"]);
        }

        /// <summary>
        /// Both checks run before any row is written: a null instrument column, and a name the
        /// target table lacks, each return their own message and leave the target empty.
        /// </summary>
        [Fact]
        public void InstrumentColumnMustBeSetAndInTheTarget()
        {
            SyncInstrumentItemInfo item = Item();
            item.DrasalixInstrumentColumn = null;
            DataTable dtTarget = Target();
            Assert.Equal("未设置的CNAS仪器信息列，请先配置",
                new DrasalixInsertOperation { syncInstrumentItem = item }.CreateInputData(Source(Row("S1", "5.5", "1")), ref dtTarget));
            item.DrasalixInstrumentColumn = "Missing";
            Assert.Equal("设置的CNAS仪器信息列没有在库中找到，请重新配置",
                new DrasalixInsertOperation { syncInstrumentItem = item }.CreateInputData(Source(Row("S1", "5.5", "1")), ref dtTarget));
            Assert.Empty(dtTarget.Rows);
        }
    }
}
