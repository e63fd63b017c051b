/*
 * Reads instrument data from Access database files. The constructor works out which files to read
 * and copies them into a local Cache folder, and the query methods then open those local copies
 * through the Access service. Settings come from AccessFormatConfig.xml. In ReadAccessFileMode "0"
 * the one file named by the source path is used; in any other mode, every file in the source
 * directory whose extension matches and whose name starts with today's date in the configured
 * format is used. The table name, date column and date value come from the first three elements of
 * vs and are shared by all queries. The structure methods read only the first cached file, while
 * the data methods read and merge all of them.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using CnasSynchronusDAL;
using CnasSynchronusIDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace ZenveRex
{
    /// <summary>
    /// Holds the connection settings and the cached file list; LstFileFullName and LstFileName are
    /// filled in the same order, one entry per file.
    /// </summary>
    public class AccessInstrumentData : InstrumentData
    {
        public string StrLocalPath { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        public string strTableName { get; set; }
        public string strDateColumn { get; set; }
        public string strDate { get; set; }

        /// <summary>
        /// Creates a new AccessDBService on every access, so each query call works with its own
        /// service object.
        /// </summary>
        public IAccessService accessDatabaseService { get { return new AccessDBService(); } }
        public AccessFormatConfig AccessFormat { get; set; }
        public List<string> LstFileFullName { get; set; }

        public List<string> LstFileName { get; set; }
        public AccessInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            // Any exception, such as vs holding fewer than three elements or an unreadable
            // directory, is logged and swallowed, leaving the object with whatever fields were set
            // before the failure.
            try
            {
                this.AccessFormat = FileOperation.GetFormatConfigData<AccessFormatConfig>("AccessFormatConfig.xml");
                LstFileFullName = new List<string>();
                LstFileName = new List<string>();
                this.StrUser = dataSourceInfo.UserId;
                this.StrPwd = dataSourceInfo.UserPwd;
                // Mode "0" treats dataSourceInfo.Path as a single file; any other value treats it
                // as a directory to scan.
                if (this.AccessFormat.ReadAccessFileMode == "0")
                {
                    string fileType = Path.GetExtension(dataSourceInfo.Path);
                    string fileName = Path.GetFileName(dataSourceInfo.Path);
                    RemoteFileCopy remoteFile = new RemoteFileCopy(dataSourceInfo);
                    remoteFile.CopyFileFromRemote(fileType, fileName);
                    // The cache name is the source path with every character in the class removed
                    // and backslashes dropped, plus the original extension: D:\data\a.mdb loses
                    // ':' and '.' to become D\data\amdb, then Ddataamdb, so the queries open
                    // Cache\Ddataamdb.mdb.
                    this.StrLocalPath = FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "").Replace("\\", "") + fileType;
                    this.strTableName = vs[0].ToString();
                    this.strDateColumn = vs[1].ToString();
                    this.strDate = vs[2].ToString();
                    LstFileFullName.Add(StrLocalPath);
                    // LstFileName keeps the same flattened name without the extension.
                    LstFileName.Add(Regex.Replace(dataSourceInfo.Path, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "").Replace("\\", ""));
                    AppLog.Error("打印日志 " + strTableName);
                    AppLog.Error("打印日志 " + strDateColumn);
                    AppLog.Error("打印日志 " + strDate);
                    AppLog.Error("打印日志 " + StrUser);
                    AppLog.Error("打印日志 " + StrLocalPath);
                    AppLog.Error("打印日志 " + FileHelper.getBasePath());
                    AppLog.Error("打印日志 " + dataSourceInfo.Path);
                }
                else
                {
                    string strAccessKuoZhanName = AccessFormat.AccessSuffix;
                    // An empty path returns before vs is read, so both lists stay empty and the
                    // table, column and date fields stay null.
                    if (dataSourceInfo.Path == "") return;
                    DirectoryInfo directoryInfo = new DirectoryInfo(dataSourceInfo.Path);
                    foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                    {
                        string strFileName = fileInfo.Name;
                        string strExtension = fileInfo.Extension;
                        // A file is taken only when its extension equals AccessSuffix ignoring
                        // case and its name begins with the current date formatted with
                        // AccessFileNameFormat; with a format of yyyyMMdd, only names starting
                        // with today's eight digits match.
                        if (strExtension.ToLower() == strAccessKuoZhanName.ToLower()
                            && strFileName.StartsWith(DateTime.Now.ToString(AccessFormat.AccessFileNameFormat)))
                        {
                            RemoteFileCopy remoteFile = new RemoteFileCopy(dataSourceInfo);
                            // Matching files are copied and cached under a .mdb extension whatever
                            // AccessSuffix is, with a name flattened from the directory path plus
                            // file name in the same way as in mode "0".
                            remoteFile.CopyFileFromRemote(".mdb", strFileName);
                            LstFileFullName.Add(FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path + strFileName, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "").Replace("\\", "") + ".mdb");
                            LstFileName.Add(Regex.Replace(dataSourceInfo.Path + strFileName, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "").Replace("\\", ""));
                        }
                    }
                    this.strTableName = vs[0].ToString();
                    this.strDateColumn = vs[1].ToString();
                    this.strDate = vs[2].ToString();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }

        /// <summary>
        /// Merges the table dictionaries returned for each cached file; when two files return the
        /// same key, the table from the earlier file is kept. An exception stops the loop and is
        /// logged, and the tables gathered so far are returned.
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            Dictionary<string, DataTable> dicDataTable = new Dictionary<string, DataTable>();
            try
            {
                foreach (string strPath in LstFileFullName)
                {
                    Dictionary<string, DataTable> keyValuePairs = accessDatabaseService.GetInstrumentData(new AccessOpenParams
                    {
                        StrPath = strPath,
                        StrPwd = this.StrPwd,
                        AccessVersionInfo = this.AccessFormat.AccessFileVersion
                    });
                    if (keyValuePairs.Count > 0)
                    {
                        foreach (var item in keyValuePairs)
                        {
                            if (!dicDataTable.ContainsKey(item.Key))
                            {
                                dicDataTable.Add(item.Key,item.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dicDataTable;
        }

        /// <summary>
        /// Queries every cached file with the shared table, date column and date, then combines the
        /// results. With no files an empty DataTable is returned; with one file its table is
        /// returned as is.
        /// </summary>
        public override DataTable GetInstrumentDataByDate()
        {
            DataTable dt = new DataTable();
            List<DataTable> lstDt = new List<DataTable>();
            for (int i = 0; i < LstFileFullName.Count; i++)
            {
                DataTable dt1 = accessDatabaseService.GetInstrumentDataByDate(new AccessOpenParams
                {
                    StrPath = LstFileFullName[i],
                    StrUser = this.StrUser,
                    StrPwd = this.StrPwd,
                    AccessVersionInfo = this.AccessFormat.AccessFileVersion,
                    AccessSpecialDateFormat = this.AccessFormat.AccessFileDateColumnFormat,
                    autoSql = this.AccessFormat.AutoSql
                }, new ConditionParams
                {
                    TableName = this.strTableName,
                    DateColumn = this.strDateColumn,
                    DateValue = this.strDate
                });
                lstDt.Add(dt1);
            }
            if (lstDt.Count > 0)
            {
                if (lstDt.Count == 1)
                    dt = lstDt[0];
                else
                {
                    // With several files the schema of the first result is cloned and rows from
                    // every result, the first included, are copied by column name; a result
                    // lacking one of those columns throws, which is logged and leaves only the
                    // rows copied up to that point.
                    dt = lstDt[0].Clone();
                    try
                    {
                        foreach (DataTable dt1 in lstDt)
                        {
                            foreach (DataRow dataRow in dt1.Rows)
                            {
                                DataRow dr = dt.NewRow();
                                foreach (DataColumn dataColumn in dt.Columns)
                                {
                                    dr[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];
                                }
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Error(ex.Message);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Reads the structure of the configured table from the first cached file only;
        /// LstFileFullName must hold at least one entry or the index throws.
        /// </summary>
        public override DataTable GetInstrumentDataStruct()
        {
            return accessDatabaseService.GetInstrumentDataStruct(new AccessOpenParams
            {
                StrPath = LstFileFullName[0],
                StrUser = this.StrUser,
                StrPwd = this.StrPwd,
                AccessVersionInfo = this.AccessFormat.AccessFileVersion,
                autoSql = this.AccessFormat.AutoSql
            }, new ConditionParams
            {
                TableName = this.strTableName
            });
        }

        /// <summary>
        /// Same as the parameterless overload, but for the given table name.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return accessDatabaseService.GetInstrumentDataStruct(new AccessOpenParams
            {
                StrPath = LstFileFullName[0],
                StrUser = this.StrUser,
                StrPwd = this.StrPwd,
                AccessVersionInfo = this.AccessFormat.AccessFileVersion,
                autoSql = this.AccessFormat.AutoSql
            }, new ConditionParams
            {
                TableName = Tablename
            });
        }
    }
}
