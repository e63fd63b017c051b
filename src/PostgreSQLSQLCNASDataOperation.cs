using System;
using System.Collections.Generic;
using System.Data;
using CnasSynchrousModel;
using CnasSynchronousCommon;
using CnasSynchronusIDAL;
using CnasSynchronusDAL;

namespace ZenveRex
{
    /// <summary>
    /// postgreSQL中间库
    /// </summary>
    public class PostgreSQLSQLCNASDataOperation : ICnasDataOperation  
    {
        /// <summary>
        /// postgreSQL数据库服务
        /// </summary>
        public IPostgreSqlDBService mysqlDataBaseService
        {
            // A new service instance is created on every access, so calls share no state.
            get
            {
                return new PostgreSqlDBService();
            }
        }

        /// <summary>
        /// 校验MAC地址
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strMac"></param>
        /// <returns></returns>
        public bool CheckMacMessage(DataBaseInfo dataBase, string strMac)
        {
            return mysqlDataBaseService.CheckMacMessage(dataBase, strMac);
        }

        /// <summary>
        /// 读取数据库所有表
        /// </summary>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public DataTable GetAllCNASTablesName(DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.GetAllCNASTablesName(dataBase);
        }

        /// <summary>
        /// postgreSQL获取表结构
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.GetCNASTablesStruct(strTableName, dataBase);
        }

        /// <summary>
        /// postgreSQL获取表列结构
        /// </summary>
        /// <param name="strTableName"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase)
        {
            return mysqlDataBaseService.GetCNASTableTypeLenth(strTableName, dataBase);
        }

        /// <summary>
        /// postgreSQL根据用户名查找密码
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strUserName"></param>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            return mysqlDataBaseService.GetLoginNameByPwd(dataBase, strUserName, strPwd);
        }
        /// <summary>
        /// 根据仪器标识查询相应表的最大时间
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strTableName"></param>
        /// <param name="strDateColumn"></param>
        /// <param name="strInstrumentColumn"></param>
        /// <param name="strInstrumentValue"></param>
        /// <returns></returns>
        public string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue)
        {
            // Finds the latest date in strDateColumn for the given instrument. The result is a
            // string, and callers compare new rows against it to send only records that are newer.
            return mysqlDataBaseService.GetMaxTimeByTableName(dataBase, strTableName, strDateColumn, strInstrumentColumn, strInstrumentValue);
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dataBase"></param>
        /// <param name="syncParamasInfos"></param>
        /// <param name="strInstrumentColumn"></param>
        /// <param name="lstFixedValue"></param>
        /// <returns></returns>
        public int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn, List<CnasConditionMapValue> lstFixedValue)
        {
            // Passes the mappings, instrument column and fixed values to the service unchanged.
            // The interface default gives lstFixedValue null when callers omit it.
            return mysqlDataBaseService.InsertDataToCNASTable(dt, dataBase, syncParamasInfos, strInstrumentColumn, lstFixedValue);
        }

        /// <summary>
        /// 测试是否能连接中间库
        /// </summary>
        /// <param name="strHost"></param>
        /// <param name="strName"></param>
        /// <param name="strUser"></param>
        /// <param name="strPwd"></param>
        /// <param name="strPort"></param>
        /// <returns></returns>
        public bool TestConnect(string strHost, string strName, string strUser, string strPwd, string strPort)
        {
            return mysqlDataBaseService.TestConnect(strHost,strName, strUser, strPwd, strPort);
        }
        /// <summary>
        /// 测试是否能连接中间库
        /// </summary>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public  bool TestConnect(DataBaseInfo dataBase)
        {
            // Unpacks DataBaseInfo into host, name, user, password and port, in the same order as
            // the five-argument overload.
            return mysqlDataBaseService.TestConnect(dataBase.DBHost, dataBase.DBName,dataBase.DBUser,dataBase.DBPwd,dataBase.DBPort);
        }

        /// <summary>
        /// 根据相关的SQL获取表数据
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public DataTable GetTableData(DataBaseInfo dataBase, string strSql)
        {
            DataTable dtdata = new DataTable();
            try
            {
                dtdata=mysqlDataBaseService.GetTableData(dataBase, strSql);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dtdata;
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="dataBase"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public bool InsertTableData(DataBaseInfo dataBase, string strSql)
        {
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
