/*
 * Reads instrument data from a MySQL server. The constructor loads MySqlFormatConfig.xml, copies
 * the connection details from the data source, and takes the table name, date column and date
 * value from vs. Each override then builds fresh MySQLOpenParams from these properties and
 * forwards them to a new MySqlDBService.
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
    class MySQLServerInstrumentData : InstrumentData
    {
        public string StrHost { set; get; }
        public string StrServerName { set; get; }
        public string StrUser { set; get; }
        public string StrPwd { set; get; }
        public string strTableName { set; get; }
        public string strDateColumn { set; get; }
        public string strDate { set; get; }
        public string StrPort { set; get; }
        public IMySqlDBService mysqlDataBaseService
        {
            get
            {
                return new MySqlDBService();

            }
        }

        public MySqlFormatConfig MySqlFormat { get; set; }

        /// <summary>
        /// vs must hold at least three non-null elements, in the order table name, date column,
        /// date value. Assignments run in sequence, so a failure is logged and leaves every later
        /// property unset. MySqlFormat is loaded first and is set even then, to null if the file
        /// cannot be read.
        /// </summary>
        public MySQLServerInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            try
            {
                MySqlFormat = FileOperation.GetFormatConfigData<MySqlFormatConfig>("MySqlFormatConfig.xml");

                this.StrHost = dataSourceInfo.Host;
                this.StrServerName = dataSourceInfo.ServerName;
                this.StrUser = dataSourceInfo.UserId;
                this.StrPwd = dataSourceInfo.UserPwd;
                this.StrPort = dataSourceInfo.Port;
                this.strTableName = vs[0].ToString();
                this.strDateColumn = vs[1].ToString();
                this.strDate = vs[2].ToString();
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }

        /// <summary>
        /// Only connection details are passed here, with no AutoSql and no table condition, unlike
        /// the by-date and structure calls below.
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            return mysqlDataBaseService.GetInstrumentData(new MySQLOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort });
        }

        public override DataTable GetInstrumentDataByDate()
        {
            return mysqlDataBaseService.GetInstrumentDataByDate(new MySQLOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort,autoSql = MySqlFormat.AutoSql }, new ConditionParams { TableName = strTableName, DateColumn = strDateColumn, DateValue = strDate });
        }

        public override DataTable GetInstrumentDataStruct()
        {
            return mysqlDataBaseService.GetInstrumentDataStruct(new MySQLOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort, autoSql = MySqlFormat.AutoSql }, new ConditionParams { TableName = strTableName });
        }

        /// <summary>
        /// Same as the parameterless overload, but for a table the caller names instead of
        /// strTableName.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return mysqlDataBaseService.GetInstrumentDataStruct(new MySQLOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort, autoSql = MySqlFormat.AutoSql }, new ConditionParams { TableName = Tablename });
        }
    }
}
