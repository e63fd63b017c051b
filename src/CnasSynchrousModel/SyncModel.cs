/*
 * Serializable model classes describing synchronisation: where an instrument's data comes from,
 * the intermediate database it goes to, how source fields map to target fields, which source rows
 * pass, and records of uploads. SyncInstrumentItemInfo ties these together with a DataBaseInfo
 * target, a list of SyncParamasInfo mappings, a list of CnasConditionMapValue rules and a
 * SourceFilterInfo. Its list properties start as empty lists, so they need no null check unless
 * null is assigned. ConditionParams is what a source receives to pick a table and a date
 * threshold.
 */
using System;
using System.Collections.Generic;

namespace CnasSynchrousModel
{
    /// <summary>Where an instrument's data is read from.</summary>
    [Serializable]
    public class InstrumentDataSourceInfo
    {
        /// <summary>
        /// Defaults to the enum's first member, Excel.
        /// </summary>
        public DataSourceType InstrumentDataSourceType { get; set; }
        public string Host { get; set; }
        public string ServerName { get; set; }
        public string UserId { get; set; }
        public string UserPwd { get; set; }
        public string Port { get; set; }
        public string Path { get; set; }
        public PathType DsPathType { get; set; }
        public string RemoteUser { get; set; }
        public string RemotePwd { get; set; }
    }

    /// <summary>Connection settings of an intermediate (CNAS) or platform database.</summary>
    [Serializable]
    public class DataBaseInfo
    {
        /// <summary>
        /// The five connection fields have the same order as the parameters of
        /// IDBConnectTest.TestConnect: host, name, user, password and port.
        /// </summary>
        public string DBHost { get; set; }
        public string DBName { get; set; }
        public string DBUser { get; set; }
        public string DBPwd { get; set; }
        public string DBPort { get; set; }
        /// <summary>The code by which the web API names this database.</summary>
        public string DataBaseCode { get; set; }
    }

    /// <summary>One instrument to synchronise: its source, its target and the field mappings.</summary>
    [Serializable]
    public class SyncInstrumentItemInfo
    {
        public string GUID { get; set; }
        public string Code { get; set; }
        public InstrumentType InstruType { get; set; }
        public DataBaseInfo SyncTargetDBInfo { get; set; }
        /// <summary>
        /// Starts as an empty list and is null only if null is assigned.
        /// </summary>
        public List<SyncParamasInfo> LstSyncPramas { get; set; } = new List<SyncParamasInfo>();
        public List<CnasConditionMapValue> lstFixedValue { get; set; } = new List<CnasConditionMapValue>();
        /// <summary>
        /// There is no initializer, so this is null until it is set.
        /// </summary>
        public SourceFilterInfo SourceFilter { get; set; }
        /// <summary>Target column that receives the GUID@code instrument tag.</summary>
        public string DrasalixInstrumentColumn { get; set; }
    }

    /// <summary>One source field mapped to one target field.</summary>
    [Serializable]
    public class SyncParamasInfo
    {
        public string SourceTable { get; set; }
        public string SourceField { get; set; }
        public string TargetTable { get; set; }
        public string TargetField { get; set; }
        public bool IfPrimaryKey { get; set; }
        /// <summary>
        /// A flag per mapping, separate from IfPrimaryKey, so one field can be both.
        /// </summary>
        public bool IfDateField { get; set; }
    }

    [Serializable]
    public class CnasConditionMapValue
    {
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public MapCondition Condition { get; set; }
        /// <summary>
        /// A single string for every MapCondition kind, and Condition decides how it is read.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>Source rows pass when their conditions hold, joined by "and" or "or".</summary>
    [Serializable]
    public class SourceFilterInfo
    {
        public string FilterConditionLinkType { get; set; }
        /// <summary>
        /// Starts as an empty list, like the lists of SyncInstrumentItemInfo.
        /// </summary>
        public List<FilterCondition> lstFilterConditions { get; set; } = new List<FilterCondition>();
    }

    [Serializable]
    public class FilterCondition
    {
        public string ColumnName { get; set; }
        /// <summary>
        /// Algorithm is held as free text, not as an enum.
        /// </summary>
        public string Algorithm { get; set; }
        public string ConditionValue { get; set; }
    }

    [Serializable]
    public class IFThenConditionParams
    {
        public string ConditionColumnName { get; set; }
        public string ConditionAlgorithm { get; set; }
        public string ConditionColumnValue { get; set; }
        /// <summary>
        /// Holds a condition (column, algorithm and value) and, separately, ColumnValue, all as
        /// text.
        /// </summary>
        public string ColumnValue { get; set; }
    }

    /// <summary>Which rows of a source table to read.</summary>
    [Serializable]
    public class ConditionParams
    {
        public string TableName { get; set; }
        /// <summary>
        /// FoxProDBService matches DateColumn against the table's columns and parses DateValue with
        /// DateTime.TryParse. Either failing gives no rows.
        /// </summary>
        public string DateColumn { get; set; }
        public string DateValue { get; set; }
        public string ExColumnName { get; set; }
        public string ExColumnValue { get; set; }
    }

    [Serializable]
    public class ReturnValue<T>
    {
        public string StrMsg { get; set; }
        public string StrErrorMsg { get; set; }
    }

    [Serializable]
    public class LaboratoryTest
    {
        public string ID { get; set; }
        public string SampleNo { get; set; }
        public string TestType { get; set; }
        public string TestValue { get; set; }
        public string TestDate { get; set; }
        /// <summary>
        /// An int flag, unlike the text fields around it.
        /// </summary>
        public int IfUpLoad { get; set; }
        /// <summary>"add", "update" or "delete"; null entries are skipped.</summary>
        public string OperationType { get; set; }
    }

    [Serializable]
    public class UpLoadRecord
    {
        public string InstrumentCode { get; set; }
        public string TableName { get; set; }
        public int UpLoadCount { get; set; }
        /// <summary>
        /// The upload time is held as text.
        /// </summary>
        public string UpLoadTime { get; set; }
        public string Message { get; set; }
    }

    [Serializable]
    public class SyncBalanceItem
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string PortName { get; set; }
        public int BaudRate { get; set; }
    }

    [Serializable]
    public class SystemFormatConfig
    {
        /// <summary>
        /// Every setting here is a string, flags included.
        /// </summary>
        public string StartWebApi { get; set; }
        public string WebApiUrl { get; set; }
        public string StartGeneralVersion { get; set; }
        public string TargetDbType { get; set; }
    }
}
