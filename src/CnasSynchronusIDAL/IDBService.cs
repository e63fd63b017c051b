/*
 * Declares the contracts that the source and intermediate database services implement.
 * IInstrumentSource reads data, IInstrumentStructSource adds reading a table's columns without
 * rows, IDBConnectTest tests a connection, and ICnasTargetService adds the queries and inserts
 * against the intermediate database. The per-type interfaces combine these. MySQL, PostgreSQL and
 * Oracle are both sources and targets, DB2 is only a target, Kingbase and DM are sources with a
 * connection test, and TXT and Excel have no structure call.
 */
using CnasSynchrousModel;
using System.Collections.Generic;
using System.Data;

namespace CnasSynchronusIDAL
{
    /// <summary>Reads an instrument's data store.</summary>
    public interface IInstrumentSource<TParams>
    {
        /// <summary>Every table with its rows, keyed by table name.</summary>
        Dictionary<string, DataTable> GetInstrumentData(TParams openParams);

        /// <summary>The rows of the condition's table later than its date.</summary>
        DataTable GetInstrumentDataByDate(TParams openParams, ConditionParams condition);
    }

    /// <summary>
    /// The sources whose tables can be described without reading their rows.
    /// </summary>
    public interface IInstrumentStructSource<TParams> : IInstrumentSource<TParams>
    {
        /// <summary>The condition's table with its columns and no rows.</summary>
        DataTable GetInstrumentDataStruct(TParams openParams, ConditionParams condition);
    }

    public interface IDBConnectTest
    {
        /// <summary>
        /// Takes the connection fields one by one rather than an open-params object.
        /// </summary>
        bool TestConnect(string strHost, string strServer, string strUser, string strPwd, string strPort);
    }

    /// <summary>The intermediate (CNAS) database.</summary>
    public interface ICnasTargetService : IDBConnectTest
    {
        DataTable GetAllCNASTablesName(DataBaseInfo dataBase);
        DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase);
        DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase);
        /// <summary>
        /// Returns the maximum as text, not as a DateTime.
        /// </summary>
        string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue);
        DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd);
        bool CheckMacMessage(DataBaseInfo dataBase, string strMac);
        /// <summary>
        /// Takes the source rows, the field mappings, the target column for the instrument tag and
        /// the fixed-value rules, and returns an int.
        /// </summary>
        int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn, List<CnasConditionMapValue> lstFixedValue);
        /// <summary>
        /// Both this method and InsertTableData take SQL text as given.
        /// </summary>
        DataTable GetTableData(DataBaseInfo dataBase, string strSql);
        bool InsertTableData(DataBaseInfo dataBase, string strSql);
    }

    public interface IMySqlDBService : IInstrumentStructSource<MySQLOpenParams>, ICnasTargetService { }

    public interface IPostgreSqlDBService : IInstrumentStructSource<PostgreSQLOpenParams>, ICnasTargetService { }

    /// <summary>
    /// Kingbase and DM, declared below, are sources with a connection test only, not intermediate
    /// databases.
    /// </summary>
    public interface IKingbaseDBService : IInstrumentStructSource<KingbaseOpenParams>, IDBConnectTest { }

    public interface IOracleService : IInstrumentStructSource<OracleOpenParams>, ICnasTargetService { }

    public interface IDmDBService : IInstrumentStructSource<DmOpenParams>, IDBConnectTest { }

    /// <summary>
    /// DB2 is only an intermediate database, with no source calls.
    /// </summary>
    public interface IDB2DBService : ICnasTargetService { }

    /// <summary>
    /// SQL Server tests a connection from its open params, so a whole connection string can be
    /// tested too.
    /// </summary>
    public interface ISqlServerService : IInstrumentStructSource<SqlServerOpenParams>
    {
        bool TestConnect(SqlServerOpenParams openParams);
    }

    public interface ISqliteService : IInstrumentStructSource<SqliteOpenParams> { }

    public interface IFoxProService : IInstrumentStructSource<FoxProOpenParams> { }

    public interface IAccessService : IInstrumentStructSource<AccessOpenParams> { }

    /// <summary>
    /// Text files have no call that returns only a table's columns.
    /// </summary>
    public interface ITXTService : IInstrumentSource<TXTOpenParams> { }

    public interface IExcelService : IInstrumentSource<ExcelOpenParams>
    {
        /// <summary>The sheet named by the condition's table; null when the file or sheet is missing.</summary>
        DataTable GetDataByTableName(ExcelOpenParams openParams, ConditionParams condition);
    }
}
