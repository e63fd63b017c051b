/*
 * Implements ICnasDataOperation for a MySQL target by delegating every call to a MySqlDBService
 * that is created anew on each property access. Most methods pass their arguments straight through
 * and let exceptions propagate. Only GetTableData and InsertTableData catch and log, returning an
 * empty DataTable or false instead.
 */
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace ZenveRex
{
    public class MySQLCNASDataOperation : ICnasDataOperation
    {
        public IMySqlDBService mysqlDataBaseService
        {
            get
            {
                return new MySqlDBService();
            }
        }
        public bool CheckMacMessage(DataBaseInfo dataBase, string strMac)
        {
            return mysqlDataBaseService.CheckMacMessage(dataBase, strMac);
        }

        public DataTable GetAllCNASTablesName(DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.GetAllCNASTablesName(dataBase);
        }

        public DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.GetCNASTablesStruct(strTableName, dataBase);
        }

        public DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.GetCNASTableTypeLenth(strTableName, dataBase);
        }

        public DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            return mysqlDataBaseService.GetLoginNameByPwd(dataBase, strUserName, strPwd);
        }

        public string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue)
        {
            return mysqlDataBaseService.GetMaxTimeByTableName(dataBase, strTableName, strDateColumn, strInstrumentColumn, strInstrumentValue);
        }

        /// <summary>
        /// Returns whatever count the service reports. The instrument column and the fixed values
        /// go through unchanged, together with the column mapping list.
        /// </summary>
        public int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn, List<CnasConditionMapValue> lstFixedValue)
        {
            return mysqlDataBaseService.InsertDataToCNASTable(dt, dataBase, syncParamasInfos, strInstrumentColumn,lstFixedValue);
        }

        public bool TestConnect(string strHost, string strName, string strUser, string strPwd, string strPort)
        {
            return mysqlDataBaseService.TestConnect(strHost, strName, strUser, strPwd, strPort);
        }

        /// <summary>
        /// Unpacks host, database name, user, password and port from DataBaseInfo into the
        /// five-string overload. A null dataBase throws here, before the service is reached.
        /// </summary>
        public bool TestConnect(DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.TestConnect(dataBase.DBHost, dataBase.DBName, dataBase.DBUser, dataBase.DBPwd, dataBase.DBPort);
        }

        /// <summary>
        /// 进行任何Select从datatable读取数据
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public DataTable GetTableData(DataBaseInfo dataBase, string strSql)
        {
            // When the service throws, the caller gets this new empty table rather than null. In
            // that case a failed query looks the same as an empty result, except in the log.
            DataTable dt = new DataTable();
            try
            {
                dt = mysqlDataBaseService.GetTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// 执行SQL并返回bool值
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public bool InsertTableData(DataBaseInfo dataBase, string strSql)
        {
            // A false result covers both a false return from the service and an exception; only
            // the exception is logged.
            try
            {
                return mysqlDataBaseService.InsertTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return false;
        }
    }
}
