/*
 * Reads instrument records from FoxPro .dbf files copied into a Cache folder under the base path.
 * The constructor loads FoxProFormatConfig.xml and fills two parallel lists: LstFileFullName holds
 * each cached .dbf path and LstFileName the matching stripped name. In single-file mode the
 * configured path is taken; otherwise every .dbf in the source folder whose name starts with
 * today's date is taken. The date and structure queries pass that stripped name as the table name,
 * and each read goes through a fresh FoxProDBService, with per-file results merged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CnasSynchrousModel;
using CnasSynchronusIDAL;
using System.IO;
using CnasSynchronusDAL;
using CnasSynchronousCommon;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenveRex
{
    /// <summary>
    /// foxpro数据库文件类
    /// </summary>
    class FoxProInstrumentData : InstrumentData
    {
        /// <summary>
        /// 本地路径
        /// </summary>
        public string StrLocalPath { get; set; }
        /// <summary>
        /// 远程数据库用户名
        /// </summary>
        public string StrUser { get; set; }
        /// <summary>
        /// 远程数据库密码
        /// </summary>
        public string StrPwd { get; set; }

        public string strTableName { get; set; }

        public string strDateColumn { get; set; }
        public string strDate { get; set; }
        /// <summary>
        /// foxpro数据库对象
        /// </summary>
        public IFoxProService foxproDatabaseService
        {
            get
            {
                return new FoxProDBService();
            }
        }
        /// <summary>
        /// Index i in LstFileFullName and LstFileName always refers to the same file, because both
        /// lists are filled together; the by-date query relies on that pairing.
        /// </summary>
        public List<string> LstFileFullName { get; set; }
        public List<string> LstFileName { get; set; }

        public FoxProFormatConfig FoxProFormat { get; set; }

        public FoxProInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            try
            {
                // Loading the config happens inside the try. If it throws, both lists and
                // FoxProFormat stay null, and GetInstrumentData and GetInstrumentDataByDate then
                // fail into their own catches and return empty results.
                FoxProFormat = FileOperation.GetFormatConfigData<FoxProFormatConfig>("FoxProFormatConfig.xml");
                LstFileFullName=new List<string>();
                LstFileName=new List<string>();
                if (FoxProFormat.ReadFoxProFileMode == "0") //单文件模式
                {
                    RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);
                    remoteFileCopy.CopyFileFromRemote(".dbf", null);
                    // The regex's characters and all backslashes are removed from the path, and
                    // .dbf is appended, so D:\db\lab becomes Ddblab.dbf in the Cache folder;
                    // LstFileName gets Ddblab.
                    StrLocalPath = FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\" + "\"‘’“”-]", "").Replace(@"\", "") + ".dbf";
                    strTableName = vs[0].ToString();
                    strDateColumn = vs[1].ToString();
                    strDate = vs[2].ToString();
                    LstFileFullName.Add(StrLocalPath);
                    LstFileName.Add(Regex.Replace(dataSourceInfo.Path, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\" + "\"‘’“”-]", "").Replace(@"\", ""));
                }
                else // 多文件模式
                {

                    string extention = ".dbf";
                    // A null Path makes DirectoryInfo throw. The catch logs it and both lists stay
                    // empty.
                    DirectoryInfo theDir = new DirectoryInfo(dataSourceInfo.Path);
                    foreach (FileInfo file in theDir.GetFiles())
                    {
                        var fname = file.Name;//文件名，
                        var extentname = file.Extension; //文件扩展名

                        // Takes only .dbf files, compared case-insensitively, whose names start
                        // with the current date in FoxProFileNameFormat.
                        if (extentname.ToLower() == extention.ToLower() && fname.StartsWith(DateTime.Now.ToString(FoxProFormat.FoxProFileNameFormat)))
                        {
                            RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);
                            remoteFileCopy.CopyFileFromRemote(extention, fname);
                            // The file name is joined before stripping, so its dot also goes:
                            // D:\db\ plus A.dbf gives cached path DdbAdbf.dbf and name DdbAdbf.
                            LstFileFullName.Add(FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path + fname, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\" + "\"‘’“”-]", "").Replace(@"\", "")+extention);
                            LstFileName.Add(Regex.Replace(dataSourceInfo.Path + fname, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\" + "\"‘’“”-]", "").Replace(@"\", ""));
                        }
                    }

                    // vs needs at least three items; a shorter array throws into the catch after
                    // the file lists are already filled.
                    strTableName = vs[0].ToString();
                    strDateColumn = vs[1].ToString();
                    strDate = vs[2].ToString();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }

        /// <summary>
        /// 获取仪器数据库中所有文件
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            try
            {
                // There is no per-file try, so one failing file ends the merge and the tables
                // merged so far are returned.
                foreach (var filePath in LstFileFullName)
                {
                    var dic = foxproDatabaseService.GetInstrumentData(new FoxProOpenParams { StrPath = filePath, StrPwd = StrPwd,specialMethod=FoxProFormat.SpecialDtOpera });
                    if (dic.Count > 0)
                    {
                        foreach (var key in dic)
                        {
                            if (!dataTable.ContainsKey(key.Key))
                            {
                                dataTable.Add(key.Key, key.Value);
                            }
                            else
                            {
                                // Rows for an already-seen key are appended by position through
                                // ItemArray, so files sharing a key need compatible column
                                // layouts.
                                foreach (DataRow dr in key.Value.Rows)
                                {
                                    DataRow dataRow = dataTable[key.Key].NewRow();
                                    dataRow.ItemArray = dr.ItemArray;
                                    dataTable[key.Key].Rows.Add(dataRow);
                                }
                            }
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dataTable;
        }

        public override DataTable GetInstrumentDataByDate()
        {
            DataTable dataTable = new DataTable();
            try
            {
                
                List<DataTable> dataTables = new List<DataTable>();
                // Each file is queried with its own LstFileName entry as the table name and the
                // shared date column and value.
                for (int i = 0; i < LstFileFullName.Count; i++)
                {
                    DataTable dt = foxproDatabaseService.GetInstrumentDataByDate(new FoxProOpenParams { StrPath = LstFileFullName[i], StrUser = StrUser, StrPwd = StrPwd, timeFormat = FoxProFormat.FoxProFileDateColumnFormat, autosql = FoxProFormat.AutoSql, specialMethod = FoxProFormat.SpecialDtOpera }
                        , new ConditionParams { TableName = LstFileName[i], DateColumn = strDateColumn, DateValue = strDate });
                    dataTables.Add(dt);
                }
                if (dataTables.Count > 0)
                {
                    // The output schema is cloned from the first result. Column names are trimmed
                    // before the case-insensitive date-column match.
                    dataTable = dataTables[0].Clone();
                    foreach (DataTable dt in dataTables)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            DataRow dataRow = dataTable.NewRow();
                            foreach (DataColumn dc in dataTable.Columns)
                            {
                                if (dc.ColumnName.Trim().ToLower() == strDateColumn.Trim().ToLower())
                                {
                                    DateTime parsedDate = DateTime.Now;
                                    // Text that DateTime.TryParse accepts is kept unchanged. Other
                                    // text is trimmed and must match FoxProFileDateColumnFormat
                                    // exactly; it is then stored date-only at midnight, otherwise
                                    // with the time.
                                    if (DateTime.TryParse(dr[dc.ColumnName].ToString(), out parsedDate))
                                    {
                                        dataRow[dc.ColumnName] = dr[dc.ColumnName].ToString();
                                        continue;
                                    }
                                    else
                                    {
                                        // There is no per-cell catch, so a value that fails
                                        // ParseExact ends the whole method; rows added before it
                                        // stay in the returned table.
                                        DateTime dateTime = DateTime.ParseExact(dr[dc.ColumnName].ToString().Trim(), FoxProFormat.FoxProFileDateColumnFormat, new CultureInfo("zh-CN", true));
                                        if (dateTime.ToString("HH:mm:ss") == "00:00:00")
                                            dataRow[dc.ColumnName] = dateTime.ToString("yyyy-MM-dd");
                                        else
                                            dataRow[dc.ColumnName] = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                }
                                else
                                {
                                    dataRow[dc.ColumnName] = dr[dc.ColumnName];
                                }
                            }
                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dataTable;
        }

        public override DataTable GetInstrumentDataStruct()
        {
            // Asks the service for the structure of the first file only, using its stripped name
            // as the table name. Without a try, an empty or null file list throws straight to the
            // caller.
            DataTable dataTable = foxproDatabaseService.GetInstrumentDataStruct(new FoxProOpenParams { StrPath = LstFileFullName[0], StrUser = StrUser, StrPwd = StrPwd,autosql=FoxProFormat.AutoSql ,specialMethod=FoxProFormat.SpecialDtOpera},new ConditionParams {TableName= LstFileName[0]});
            return dataTable;
        }

        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            // Not supported; always throws.
            throw new NotSupportedException();
        }
    }
}
