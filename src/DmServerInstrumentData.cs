/*
 * Reads instrument data through DmDBService. The constructor loads DmFormatConfig.xml, copies the
 * connection settings from the data source, and takes the table name, date column and date value
 * from the first three elements of vs. Each query method packs these values into DmOpenParams and
 * ConditionParams and forwards them to the service. GetInstrumentData sends only the connection
 * settings, while the by-date and structure queries also pass the configured AutoSql.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using CnasSynchronusDAL;
using CnasSynchronusIDAL;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZenveRex
{
    public class DmServerInstrumentData : InstrumentData
    {
        public string StrHost { get; set; }
        public string StrServerName { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        public string strTableName { get; set; }
        public string strDateColumn { get; set; }
        public string strDate { get; set; }
        public string StrPort { get; set; }
        /// <summary>
        /// A new DmDBService is created on every access.
        /// </summary>
        public IDmDBService dmDataBaseService { get { return new DmDBService(); } }

        public DmFormatConfig DmFormat { get; set; }
        public DmServerInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            // Exceptions are logged and swallowed; because the config is loaded first, a failure
            // there leaves every field null, and a vs with fewer than three elements leaves the
            // table, column and date fields null.
            try
            {
                this.DmFormat = FileOperation.GetFormatConfigData<DmFormatConfig>("DmFormatConfig.xml");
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
        /// Returns the service's dictionary as is, without any table or date condition.
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            return dmDataBaseService.GetInstrumentData(new DmOpenParams
            {
                StrHost = this.StrHost,
                StrServer = this.StrServerName,
                StrUser = this.StrUser,
                StrPwd = this.StrPwd,
                StrPort = this.StrPort
            });
        }
        /// <summary>
        /// Passes the configured table, date column and date as the condition together with
        /// AutoSql; DmFormat must be non-null here.
        /// </summary>
        public override DataTable GetInstrumentDataByDate()
        {
            return dmDataBaseService.GetInstrumentDataByDate(new DmOpenParams
            {
                StrHost = this.StrHost,
                StrServer = this.StrServerName,
                StrUser = this.StrUser,
                StrPwd = this.StrPwd,
                StrPort = this.StrPort,
                autoSql = DmFormat.AutoSql
            }, new ConditionParams
            {
                TableName = this.strTableName,
                DateColumn = this.strDateColumn,
                DateValue = this.strDate
            });
        }

        /// <summary>
        /// Uses the table taken from vs; the overload below takes the table name as an argument.
        /// </summary>
        public override DataTable GetInstrumentDataStruct()
        {
            return dmDataBaseService.GetInstrumentDataStruct(new DmOpenParams
            {
                StrHost = this.StrHost,
                StrServer = this.StrServerName,
                StrUser = this.StrUser,
                StrPwd = this.StrPwd,
                StrPort = this.StrPort,
                autoSql = DmFormat.AutoSql
            }, new ConditionParams
            {
                TableName = this.strTableName
            });
        }

        /// <summary>
        /// Passes the five connection fields straight to the service's connection test.
        /// </summary>
        public bool TestSQLServerLink()
        {
            return dmDataBaseService.TestConnect(StrHost, StrServerName, StrUser, StrPwd, StrPort);
        }

        /// <summary>
        /// The structure of the named table.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return dmDataBaseService.GetInstrumentDataStruct(new DmOpenParams
            {
                StrHost = this.StrHost,
                StrServer = this.StrServerName,
                StrUser = this.StrUser,
                StrPwd = this.StrPwd,
                StrPort = this.StrPort,
                autoSql = DmFormat.AutoSql
            }, new ConditionParams
            {
                TableName = Tablename
            });
        }
    }
}
