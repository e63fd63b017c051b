/*
 * Reads instrument data from an Oracle database. The constructor loads OracleFormatConfig.xml,
 * copies the connection details from the data source, and takes the table name, date column and
 * date value from vs. Each override builds fresh OracleOpenParams and forwards them to a new
 * OracleDBService. TestSQLServerLink checks connectivity using the same five stored connection
 * values.
 */
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZenveRex
{
    public class OracleInstrumentData : InstrumentData
    {
        public string StrHost { set; get; }
        public string StrServerName { set; get; }
        public string StrUser { set; get; }
        public string StrPwd { set; get; }
        public string StrPort { set; get; }
        public string strTableName { set; get; }
        public string strDateColumn { set; get; }
        public string strDate { set; get; }
        public IOracleService oracleDataBaseService
        {
            get
            {
                return new OracleDBService();
            }
        }

        public OracleFormatConfig OracleFormat { get; set; }

        /// <summary>
        /// vs must hold at least three non-null elements: table name, date column, date value. On a
        /// failure the exception is logged and the properties after the failing line stay unset.
        /// OracleFormat is already loaded by then, or is null if its file could not be read.
        /// </summary>
        public OracleInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            try
            {
                OracleFormat = FileOperation.GetFormatConfigData<OracleFormatConfig>("OracleFormatConfig.xml");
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
        /// Passes only the connection details, with no AutoSql and no table condition.
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            return oracleDataBaseService.GetInstrumentData(new OracleOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort });
        }

        public override DataTable GetInstrumentDataByDate()
        {
            return oracleDataBaseService.GetInstrumentDataByDate(new OracleOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort ,autoSql = OracleFormat .AutoSql}, new ConditionParams { TableName = strTableName, DateColumn = strDateColumn, DateValue = strDate });
        }
        /// <summary>
        /// Returns the service's connection test result for the stored host, server name, user,
        /// password and port. OracleFormat is not involved.
        /// </summary>
        public bool TestSQLServerLink()
        {
            return oracleDataBaseService.TestConnect(StrHost, StrServerName, StrUser, StrPwd, StrPort);
        }

        public override DataTable GetInstrumentDataStruct()
        {
            return oracleDataBaseService.GetInstrumentDataStruct(new OracleOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort, autoSql = OracleFormat.AutoSql }, new ConditionParams { TableName = strTableName });

        }

        /// <summary>
        /// Same as the parameterless overload, but for a table the caller names instead of
        /// strTableName.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return oracleDataBaseService.GetInstrumentDataStruct(new OracleOpenParams { StrHost = StrHost, StrServer = StrServerName, StrUser = StrUser, StrPwd = StrPwd, StrPort = StrPort, autoSql = OracleFormat.AutoSql }, new ConditionParams { TableName = Tablename });
        }
    }
}
