/*
 * Implements the CNAS database operations for Oracle by passing each call straight to an
 * OracleDBService. The oracleDatabaseService getter builds a new service object on every access,
 * so no service state is kept between calls. Only GetTableData and InsertTableData catch
 * exceptions: they log the message and return an empty DataTable or false. Errors from the other
 * methods reach the caller.
 */
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using CnasSynchrousModel;
using CnasSynchronusIDAL;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZenveRex
{
    class OracleCnasDataOperation : ICnasDataOperation
    {
        /// <summary>
        /// Returns a fresh OracleDBService on each access, and each method reads it once, so one
        /// call uses one instance.
        /// </summary>
        public IOracleService oracleDatabaseService
        {
            get { return new OracleDBService(); }
        }

        public bool CheckMacMessage(DataBaseInfo dataBase, string strMac)
        {
            return oracleDatabaseService.CheckMacMessage(dataBase, strMac);
        }

        public DataTable GetAllCNASTablesName(DataBaseInfo dataBase)
        {
            return oracleDatabaseService.GetAllCNASTablesName(dataBase);
        }

        public DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase)
        {
            return oracleDatabaseService.GetCNASTablesStruct(strTableName, dataBase);
        }

        public DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase)
        {
            return oracleDatabaseService.GetCNASTableTypeLenth(strTableName, dataBase);
        }

        public DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            return oracleDatabaseService.GetLoginNameByPwd(dataBase, strUserName, strPwd);
        }

        public string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue)
        {
            return oracleDatabaseService.GetMaxTimeByTableName(dataBase, strTableName, strDateColumn, strInstrumentColumn, strInstrumentValue);
        }

        public int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn,
            List<CnasConditionMapValue> lstFixedValue = null)
        {
            return oracleDatabaseService.InsertDataToCNASTable(dt, dataBase, syncParamasInfos, strInstrumentColumn,lstFixedValue);
        }

        public bool TestConnect(DataBaseInfo dataBase)
        {
            // Unlike the other methods, the service takes the host, database name, user, password
            // and port as separate values taken from dataBase.
            return oracleDatabaseService.TestConnect(dataBase.DBHost, dataBase.DBName, dataBase.DBUser, dataBase.DBPwd, dataBase.DBPort);
        }

        public DataTable GetTableData(DataBaseInfo dataBase, string strSql)
        {
            // Starts as an empty table so that a failed query still returns a non-null DataTable.
            DataTable dt = new DataTable();
            try
            {
                dt = oracleDatabaseService.GetTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dt;
        }

        public bool InsertTableData(DataBaseInfo dataBase, string strSql)
        {
            try
            {
                return oracleDatabaseService.InsertTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            // Reached only when the service threw, and that error has already been logged.
            return false;
        }
    }
}
