/*
 * Implements ICnasDataOperation by forwarding each call to Db2DBService, so callers can work with
 * that target database through the common interface. Most methods return the service's result
 * directly; GetTableData and InsertTableData instead catch exceptions, log them and return an
 * empty table or false.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using CnasSynchronusDAL;
using CnasSynchronusIDAL;
using System;
using System.Data;

namespace ZenveRex
{
    /// <summary>
    /// Maps the target-database operations onto the DB2 service.
    /// </summary>
    public class DB2CNASDataOperation : ICnasDataOperation
    {
        /// <summary>
        /// Returns a new Db2DBService on every access, so each call works with its own service
        /// object.
        /// </summary>
        public IDB2DBService db2DataBaseService { get { return new Db2DBService(); } }
        /// <summary>
        /// True when GetLoginNameByPwd finds a matching login.
        /// </summary>
        public bool CheckLoginNameAndPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            // Any returned row counts as a match; the row contents are not inspected.
            return GetLoginNameByPwd(dataBase, strUserName, strPwd).Rows.Count > 0;
        }

        public bool CheckMacMessage(DataBaseInfo dataBase, string strMac)
        {
            return db2DataBaseService.CheckMacMessage(dataBase, strMac);
        }

        public DataTable GetAllCNASTablesName(DataBaseInfo dataBase)
        {
            return db2DataBaseService.GetAllCNASTablesName(dataBase);
        }

        public DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase)
        {
            return db2DataBaseService.GetCNASTablesStruct(strTableName, dataBase);
        }

        public DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase)
        {
            return db2DataBaseService.GetCNASTableTypeLenth(strTableName, dataBase);
        }

        public DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            return db2DataBaseService.GetLoginNameByPwd(dataBase, strUserName, strPwd);
        }

        /// <summary>
        /// Returns the service's latest time for the given table and date column, filtered by the
        /// instrument column and value, as a string.
        /// </summary>
        public string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue)
        {
            return db2DataBaseService.GetMaxTimeByTableName(dataBase,
                 strTableName, strDateColumn,
                 strInstrumentColumn, strInstrumentValue);
        }

        public DataTable GetTableData(DataBaseInfo dataBase, string strSql)
        {
            // When the query throws, the error is logged and this empty table is returned.
            DataTable dt = new DataTable();
            try
            {
                dt = db2DataBaseService.GetTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Passes the data, sync parameter mappings, instrument column and fixed values straight
        /// through and returns the service's count.
        /// </summary>
        public int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, System.Collections.Generic.List<SyncParamasInfo> syncParamasInfos,
            string strInsturmentColumn, System.Collections.Generic.List<CnasConditionMapValue> lstFixedValue)
        {
            return db2DataBaseService.InsertDataToCNASTable(dt, dataBase, syncParamasInfos,
                 strInsturmentColumn, lstFixedValue);
        }

        public bool InsertTableData(DataBaseInfo dataBase, string strSql)
        {
            try
            {
                return db2DataBaseService.InsertTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            // Reached only when the service throws; the error has been logged and false is
            // returned.
            return false;
        }

        public bool TestConnect(DataBaseInfo dataBase)
        {
            // Unpacks the host, database name, user, password and port of dataBase into separate
            // arguments.
            return db2DataBaseService.TestConnect(dataBase.DBHost, dataBase.DBName, dataBase.DBUser, dataBase.DBPwd, dataBase.DBPort);
        }
    }
}
