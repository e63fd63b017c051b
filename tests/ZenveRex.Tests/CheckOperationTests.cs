/*
 * Checks the instrument-code and sync-mapping validators on one-entry lists, pinning their return
 * codes and their case rules.
 */
using CnasSynchrousModel;
using System.Collections.Generic;
using Xunit;

namespace ZenveRex.Tests
{
    public class CheckOperationTests
    {
        [Fact]
        public void InstrumentCodeChecks()
        {
            InstrumentCodeOperation operation = new InstrumentCodeOperation();
            List<SyncInstrumentItemInfo> lst = new List<SyncInstrumentItemInfo> { new SyncInstrumentItemInfo { Code = "A01" } };
            // Blank input gives 0, a code already in the list gives -2, and a new one gives 1. The
            // lower-case a01 counts as new, so the match is case sensitive.
            Assert.Equal(0, operation.CheckInstrumentCode(" ", lst));
            Assert.Equal(-2, operation.CheckInstrumentCode("A01", lst));
            Assert.Equal(1, operation.CheckInstrumentCode("a01", lst));
            Assert.True(operation.isSpecialChar("A-01#"));
            Assert.True(operation.isSpecialChar("A\t1"));
            Assert.False(operation.isSpecialChar("A01水分"));
        }

        [Fact]
        public void SyncParamsChecks()
        {
            SyncParamsOperation operation = new SyncParamsOperation();
            List<SyncParamasInfo> lst = new List<SyncParamasInfo>
            {
                new SyncParamasInfo { SourceTable = "S", SourceField = "a", TargetTable = "T", TargetField = "b" }
            };
            // True only when the source table is already mapped to another target table; the same
            // pair and an empty list both give false.
            Assert.False(operation.CheckTableIfRepeat(lst, "S", "T"));
            Assert.True(operation.CheckTableIfRepeat(lst, "S", "T2"));
            Assert.False(operation.CheckTableIfRepeat(new List<SyncParamasInfo>(), "S", "T2"));
            Assert.True(operation.CheckSourceFieldRepeat(lst, "S", "a"));
            // The field and keep-field checks are case sensitive, and a target field counts as
            // repeated only within its own target table.
            Assert.False(operation.CheckSourceFieldRepeat(lst, "S", "A"));
            Assert.True(operation.CheckTargetFieldRepeat(lst, "T", "b"));
            Assert.False(operation.CheckTargetFieldRepeat(lst, "T2", "b"));
            Assert.True(operation.CheckTargetKeepField("ID"));
            Assert.False(operation.CheckTargetKeepField("id"));
            Assert.False(operation.CheckSourceKeepField("ID"));
        }
    }
}
