/*
 * Tests the static helpers on GlobalCommonOperation with in-memory inputs only, no database. The
 * helpers covered are the two-way mapping between instrument types and their titles, the check
 * that each instrument's mappings include its key column, parsing of IF/THEN rule strings, turning
 * a row into a one-row table, and deep cloning. The Item helper builds the instrument items that
 * the key-check and clone tests feed in.
 */
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace ZenveRex.Tests
{
    public class GlobalCommonOperationTests
    {
        [Fact]
        public void TypeAndTitleMapBothWays()
        {
            foreach (InstrumentType type in Enum.GetValues(typeof(InstrumentType)))
            {
                // AllType is skipped because it has no title, which the assertion after the loop
                // confirms.
                if (type == InstrumentType.AllType) continue;
                string strTitle = GlobalCommonOperation.GetTitleByInstruType(type);
                Assert.NotEqual("", strTitle);
                // Every other type must survive the round trip from type to title and back to the
                // same type.
                Assert.Equal(type, GlobalCommonOperation.GetInstruTypeBySelectedItem(strTitle));
            }
            Assert.Equal("", GlobalCommonOperation.GetTitleByInstruType(InstrumentType.AllType));
            // A title that matches no type falls back to AllType rather than throwing.
            Assert.Equal(InstrumentType.AllType, GlobalCommonOperation.GetInstruTypeBySelectedItem("未知"));
        }

        /// <summary>
        /// Each field name becomes a mapping whose source and target are the same name, so the key
        /// check sees that name whichever side it reads.
        /// </summary>
        private static SyncInstrumentItemInfo Item(string strCode, InstrumentType type, params string[] sourceFields)
        {
            SyncInstrumentItemInfo item = new SyncInstrumentItemInfo { Code = strCode, InstruType = type };
            foreach (string field in sourceFields)
                item.LstSyncPramas.Add(new SyncParamasInfo { SourceField = field, TargetField = field });
            return item;
        }

        [Fact]
        public void KeyColumnCheckReportsMissingKeysAndTypes()
        {
            // An empty string means every item passed. Moisture is satisfied by SerialNumber and
            // Sulfur by id, while ElementAnal and Calorimeter pass with no mappings at all.
            Assert.Equal("", GlobalCommonOperation.CheckInstuDataHaveKey(new List<SyncInstrumentItemInfo>
            {
                Item("M1", InstrumentType.Moisture, "SerialNumber"),
                Item("S1", InstrumentType.Sulfur, "id", "Value"),
                Item("E1", InstrumentType.ElementAnal),
                Item("C1", InstrumentType.Calorimeter),
            }));
            // AshMeltingPoint needs SampleNo, and the lower-case "sampleno" is rejected, so the
            // column match is case-sensitive.
            Assert.Equal("仪器A1映射列必须包含唯一标识列SampleNo，无法保存！",
                GlobalCommonOperation.CheckInstuDataHaveKey(new List<SyncInstrumentItemInfo> { Item("A1", InstrumentType.AshMeltingPoint, "sampleno") }));
            // An item left at AllType fails on its missing type even though it has a mapping.
            Assert.Equal("仪器X1未指定仪器类型，无法保存，请先制定仪器类型！",
                GlobalCommonOperation.CheckInstuDataHaveKey(new List<SyncInstrumentItemInfo> { Item("X1", InstrumentType.AllType, "id") }));
        }

        [Fact]
        public void IfThenRulesAreParsedAndMalformedOnesDropped()
        {
            // Rules are separated by ';' and take the form
            // IF{column}{operator}{value}THEN{result}. The middle rule lacks its value brace and
            // is dropped, so two rules remain in their original order.
            List<IFThenConditionParams> rules = GlobalCommonOperation.AnanlysisIFThenString("IF{Type}{=}{1}THEN{Coal};IF{Type}{=}THEN{x};IF{Type}{=}{2}THEN{Coke}");
            Assert.Equal(2, rules.Count);
            Assert.Equal("Type", rules[0].ConditionColumnName);
            Assert.Equal("=", rules[0].ConditionAlgorithm);
            Assert.Equal("1", rules[0].ConditionColumnValue);
            Assert.Equal("Coal", rules[0].ColumnValue);
            Assert.Equal("Coke", rules[1].ColumnValue);
        }

        [Fact]
        public void RowBecomesOneRowTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("A");
            dt.Columns.Add("B", typeof(int));
            dt.Rows.Add("x", 1);
            dt.Rows.Add("y", 2);
            // The second row is passed, so the new table must carry that row's values and not the
            // first row's.
            DataTable one = GlobalCommonOperation.ConvertDataRowToTable(dt.Rows[1]);
            Assert.Single(one.Rows);
            // Column types are copied as well as names, so B stays int.
            Assert.Equal(typeof(int), one.Columns["B"].DataType);
            Assert.Equal("y", one.Rows[0]["A"]);
        }

        [Fact]
        public void CloneCopiesInstrumentItemDeeply()
        {
            SyncInstrumentItemInfo item = Item("M1", InstrumentType.Moisture, "SerialNumber");
            item.SourceFilter = new SourceFilterInfo { FilterConditionLinkType = "and" };
            item.SourceFilter.lstFilterConditions.Add(new FilterCondition { ColumnName = "A", Algorithm = "=", ConditionValue = "1" });
            SyncInstrumentItemInfo copy = GlobalCommonOperation.Clone(item);
            // Changing the copy's mapping must leave the original untouched, which shows the
            // mapping list and its items are not shared.
            copy.LstSyncPramas[0].SourceField = "Other";
            Assert.Equal("SerialNumber", item.LstSyncPramas[0].SourceField);
            Assert.Equal("M1", copy.Code);
            // Nested filter conditions reach the copy along with the top-level fields.
            Assert.Equal("1", copy.SourceFilter.lstFilterConditions[0].ConditionValue);
        }
    }
}
