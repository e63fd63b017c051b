/*
 * Reads instrument data from a SQL Server source. The constructor loads SqlServerFormatConfig.xml,
 * copies host, server, user and password from the data-source info, and takes the table, date
 * column and date value from vs. Each query method then builds a fresh SqlServerOpenParams from
 * those properties and passes it to a new SqlServerDBService. Failures in the constructor are only
 * logged, so properties after the failing step stay null and later calls run with them.
 */
using CnasSynchrousModel;
using CnasSynchronousCommon;
using CnasSynchronusIDAL;
using CnasSynchronusDAL;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZenveRex
{
    /// <summary>
    /// sqlserver数据源
    /// </summary>
    public class SQLServerInstrumentData : InstrumentData
    {
        public string StrHost { get; set; }
        public string StrServerName { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        public string StrConnection { get; set; }
        public string strTableName { get; set; }
        public string strDateColumn { get; set; }
        public string strDate { get; set; }
        public SqlServerFormatConfig sqlServerFormat { get; set; }
        /// <summary>
        /// Each access creates a new SqlServerDBService, so no service instance is reused between
        /// calls.
        /// </summary>
        public ISqlServerService sqlserverDataBaseService
        {
            get
            {
                return new SqlServerDBService();
            }
        }
        public SQLServerInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            try
            {
                // The config is loaded before any property is set. If loading throws, the catch
                // skips every assignment below and all properties stay null.
                sqlServerFormat=FileOperation.GetFormatConfigData<SqlServerFormatConfig>("SqlServerFormatConfig.xml");

                StrHost = dataSourceInfo.Host;
                StrServerName = dataSourceInfo.ServerName;
                StrUser = dataSourceInfo.UserId;
                StrPwd = dataSourceInfo.UserPwd;
                StrConnection=sqlServerFormat.SqlServerConnection;
                // vs must hold at least three items, in the order table name, date column, date
                // value. A shorter array or a null item raises an exception that is logged, and
                // the remaining properties stay null.
                strTableName = vs[0].ToString();
                strDateColumn = vs[1].ToString();
                strDate = vs[2].ToString();
            }
            catch(Exception ex) {
                AppLog.Error(ex.Message);
            }
   
        }

        /// <summary>
        /// 根据连接从本地获取数据
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string,DataTable> GetInstrumentData()
        {
            // StrPort is always empty. Unlike the date and structure queries, this call passes no
            // autoSql, so the service gets only the connection settings.
            return sqlserverDataBaseService.GetInstrumentData(new SqlServerOpenParams()
            {
                StrHost= StrHost,
                StrServer= StrServerName,
                StrUser= StrUser,
                StrPwd= StrPwd,
                StrPort="",
                StrConnecttion=StrConnection
            });
        }

        /// <summary>
        /// The table, column and date value come from construction, so each instance always filters
        /// on the same condition.
        /// </summary>
        public override DataTable GetInstrumentDataByDate()
        {
            return sqlserverDataBaseService.GetInstrumentDataByDate(
                new SqlServerOpenParams()
                {
                    StrHost = StrHost,
                    StrServer = StrServerName,
                    StrUser = StrUser,
                    StrPwd = StrPwd,
                    StrPort = "",
                    StrConnecttion = StrConnection,
                    autoSql=sqlServerFormat.AutoSql
                },
                new ConditionParams()
                {
                    TableName = strTableName,
                    DateColumn = strDateColumn,
                    DateValue = strDate
                });
        }
        /// <summary>
        /// 测试SQLSERVER连接
        /// </summary>
        /// <returns></returns>
        public bool TestSQLServerLink()
        {
            // Uses the same connection settings as the data calls, without autoSql.
            return sqlserverDataBaseService.TestConnect(new SqlServerOpenParams()
            {
                StrHost = StrHost,
                StrServer = StrServerName,
                StrUser = StrUser,
                StrPwd = StrPwd,
                StrPort = "",
                StrConnecttion = StrConnection
            });
        }

        /// <summary>
        /// Uses the table name captured at construction.
        /// </summary>
        public override DataTable GetInstrumentDataStruct()
        {
            return sqlserverDataBaseService.GetInstrumentDataStruct(
                new SqlServerOpenParams()
                {
                StrHost = StrHost,
                StrServer= StrServerName,
                StrUser= StrUser,
                StrPwd = StrPwd,
                StrPort = "",
                StrConnecttion = StrConnection,
                autoSql = sqlServerFormat.AutoSql
                }, new ConditionParams() { TableName=strTableName});
        }

        /// <summary>
        /// Takes the table name as an argument, so one instance can describe other tables on the
        /// same connection.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return sqlserverDataBaseService.GetInstrumentDataStruct(
                new SqlServerOpenParams()
                {
                StrHost = StrHost,
                StrServer= StrServerName,
                StrUser= StrUser,
                StrPwd = StrPwd,
                StrPort = "",
                StrConnecttion = StrConnection,
                autoSql = sqlServerFormat.AutoSql
                }, new ConditionParams() { TableName=Tablename});
        }
    }
}
