/*
 * Defines the operations each intermediate database must support: testing connections, listing
 * tables and their column structure and lengths, inserting synced rows, reading the latest time
 * per instrument, checking logins and MAC addresses, and running SQL text. The factory returns one
 * implementation per configured database type. Every method takes the connection details as a
 * DataBaseInfo argument.
 */
using CnasSynchrousModel;
using System.Collections.Generic;
using System.Data;

namespace ZenveRex
{
    /// <summary>
    /// The null default for lstFixedValue applies only to calls made through this interface. The
    /// PostgreSQL class declares that parameter without a default, so direct calls on that class
    /// must pass it.
    /// </summary>
    public interface ICnasDataOperation
    {
        bool TestConnect(DataBaseInfo dataBase);

        /// <summary>
        /// 获取所有中间库表名称
        /// </summary>
        /// <returns></returns>
        DataTable GetAllCNASTablesName(DataBaseInfo dataBase);

        /// <summary>
        /// 根据表名获取对应的表结构
        /// </summary>
        /// <param name="strTableName"></param>
        /// <returns></returns>
        DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase);

        /// <summary>
        /// 同步本地数据到中间库
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dataBase"></param>
        /// <param name="syncParamasInfos"></param>
        /// <param name="strInstrumentColumn"></param>
        /// <param name="lstFixedValue"></param>
        /// <returns></returns>
        int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn, List<CnasConditionMapValue> lstFixedValue = null);

        /// <summary>
        /// 获取指定中间库表中列的长度
        /// </summary>
        /// <param name="strTableName"></param>
        /// <returns></returns>
        DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase);

        string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue);

        DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd);

        bool CheckMacMessage(DataBaseInfo dataBase, string strMac);

        /// <summary>
        /// In the PostgreSQL implementation, a failure here is logged and gives an empty table. Its
        /// InsertTableData logs and returns false instead of throwing.
        /// </summary>
        DataTable GetTableData(DataBaseInfo dataBase, string strSql);

        bool InsertTableData(DataBaseInfo dataBase, string strSql);
    }
}
