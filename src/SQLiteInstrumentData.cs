/*
 * Reads instrument data from SQLite files after copying them into the local Cache folder. The
 * constructor loads SqliteFormatConfig.xml and copies either the single file at the data source
 * path or each .db file in that folder whose name starts with today's date in
 * SqliteFileNameFormat. It records the cache paths in LstFileFullName. The read methods open each
 * cached file through SqliteDBService and merge the results. The vs array supplies the table name,
 * date column and date value, in that order.
 */
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using CnasSynchrousModel;
using CnasSynchronusIDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.IO;

namespace ZenveRex
{
    public class SQLiteInstrumentData : InstrumentData
    {
        public string StrLocalPath { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        public string strTableName { get; set; }
        public string strDateColumn { get; set; }
        public string strDate { get; set; }

        /// <summary>
        /// Each access creates a new SqliteDBService, so no open database is shared between the
        /// files read in a loop.
        /// </summary>
        public ISqliteService sqliteDataBaseService
        {
            get { return new SqliteDBService(); }
        }

        public SqliteFormatConfig SqliteFormat { get; set; }

        /// <summary>
        /// Full cache paths of the copied files, in copy order. LstFileName holds the same names
        /// without the folder and the .db suffix.
        /// </summary>
        public List<string> LstFileFullName { get; set; }

        public List<string> LstFileName { get; set; }

        public SQLiteInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            try
            {
                SqliteFormat = FileOperation.GetFormatConfigData<SqliteFormatConfig>("SqliteFormatConfig.xml");

                LstFileFullName = new List<string>();

                LstFileName = new List<string>();

                // Mode 0 reads one file named by Path, and any other value treats Path as a folder
                // to scan.
                if(SqliteFormat.ReadSqliteFileMode == "0")
                {
                    RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);
                    remoteFileCopy.CopyFileFromRemote(".db");
                    // Must match the cache name RemoteFileCopy builds: base path, Cache folder,
                    // flattened Path plus .db. For example, \\pc1\share\a.db gives pc1shareadb.db.
                    StrLocalPath = FileHelper.getBasePath() + @"\Cache\" + Regex.Replace(dataSourceInfo.Path, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").Replace("\\", "") + ".db";
                    StrUser = dataSourceInfo.UserId;
                    StrPwd = dataSourceInfo.UserPwd;
                    // vs needs at least three elements. Fewer throws here, and the catch below
                    // only logs it, leaving the later fields unset.
                    strTableName = vs[0].ToString();
                    strDateColumn = vs[1].ToString();
                    strDate = vs[2].ToString();

                    LstFileFullName.Add(StrLocalPath);
                    LstFileName.Add(Regex.Replace(dataSourceInfo.Path, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").Replace("\\", ""));
                }
                else
                {
                    string strSuffix = ".db";
                    DirectoryInfo directory = new DirectoryInfo(dataSourceInfo.Path);
                    foreach (FileInfo fileInfo in directory.GetFiles())
                    {
                        string name = fileInfo.Name;
                        string extensionName = fileInfo.Extension;
                        // Only files for the current day are taken, found by formatting
                        // DateTime.Now with SqliteFileNameFormat and comparing the start of the
                        // name. The extension check ignores case.
                        if (extensionName.ToLower() == strSuffix.ToLower() && name.StartsWith(DateTime.Now.ToString(SqliteFormat.SqliteFileNameFormat)))
                        {
                            RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);
                            remoteFileCopy.CopyFileFromRemote(strSuffix, name);
                            // Path + name flattens to the same text as the Path\name form that
                            // RemoteFileCopy copies to, since backslashes are removed either way.
                            LstFileFullName.Add(FileHelper.getBasePath() + @"\Cache\" + Regex.Replace(dataSourceInfo.Path + name, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").Replace("\\", "") + strSuffix);
                            LstFileName.Add(Regex.Replace(dataSourceInfo.Path + name, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").Replace("\\", ""));
                        }
                    }
                    // A configured SqliteFileTableNameFormat is used as the table name for every
                    // file, and vs[0] is read only when that setting is null.
                    strTableName = SqliteFormat.SqliteFileTableNameFormat == null ? vs[0].ToString() : SqliteFormat.SqliteFileTableNameFormat;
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
        /// Merges every table of every cached file by table name. The first file's table is kept,
        /// and rows from later files with the same key are appended by position through ItemArray,
        /// so those tables need the same column order. An error is logged and the method returns
        /// what was merged so far.
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
            try
            {
                for (int i = 0; i < LstFileFullName.Count; i++)
                {
                    Dictionary<string, DataTable> dicMapFileData = sqliteDataBaseService.GetInstrumentData(new SqliteOpenParams()
                    {
                        StrPath = LstFileFullName[i],
                        StrPwd = StrPwd,
                    });

                    if (dicMapFileData.Count > 0)
                    {
                        foreach (KeyValuePair<string, DataTable> pair in dicMapFileData)
                        {
                            if (!dic.ContainsKey(pair.Key))
                            {
                                dic.Add(pair.Key, pair.Value);
                            }
                            else
                            {
                                foreach (DataRow dr in pair.Value.Rows)
                                {
                                    var pTableRow = dic[pair.Key].NewRow();
                                    pTableRow.ItemArray = dr.ItemArray;
                                    dic[pair.Key].Rows.Add(pTableRow);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return dic;
            }
            return dic;
        }

        /// <summary>
        /// Queries each cached file with the table and date filter, then copies all rows into one
        /// table that has the first result's columns.
        /// </summary>
        public override DataTable GetInstrumentDataByDate()
        {
            DataTable dt = new DataTable();
            try
            {
                List<DataTable> lstDt = new List<DataTable>();
                for (int i = 0; i < LstFileFullName.Count; i++)
                {
                    DataTable returnDt = sqliteDataBaseService.GetInstrumentDataByDate(new SqliteOpenParams()
                    {
                        StrPath = LstFileFullName[i],
                        StrPwd = StrPwd,
                        autoSql = SqliteFormat.AutoSql
                    }, new ConditionParams()
                    {
                        TableName = strTableName,
                        DateColumn = strDateColumn,
                        DateValue = strDate,
                    });
                    lstDt.Add(returnDt);
                }
                if(lstDt.Count > 0)
                {
                    // Clone copies the schema only, so the loop below adds every row, including
                    // those of the first result.
                    dt = lstDt[0].Clone();
                    foreach(DataTable dtOne in lstDt)
                    {
                        foreach(DataRow dr in dtOne.Rows)
                        {
                            DataRow newRow = dt.NewRow();
                            foreach (DataColumn dc in dt.Columns)
                            {
                                // The date column is matched by name, ignoring case and
                                // surrounding spaces.
                                if (dc.ColumnName.Trim().ToLower() == strDateColumn.Trim().ToLower())
                                {
                                    DateTime dateTime = DateTime.Now;
                                    // Values that already parse as dates are kept as their
                                    // original string.
                                    if (DateTime.TryParse(dr[dc.ColumnName].ToString(), out dateTime))
                                    {
                                        newRow[dc.ColumnName] = dr[dc.ColumnName].ToString();
                                    }
                                    else
                                    {
                                        // Other values are parsed with SqliteFileDateColumnFormat
                                        // under zh-CN. A value at midnight is written as
                                        // yyyy-MM-dd only, and any other time as yyyy-MM-dd
                                        // HH:mm:ss. A value that fails here throws, and the catch
                                        // returns the rows copied so far.
                                        DateTime dttime = DateTime.ParseExact(dr[dc.ColumnName].ToString(), SqliteFormat.SqliteFileDateColumnFormat, new System.Globalization.CultureInfo("zh-CN", true));
                    
                                        if (dttime.ToString("HH:mm:ss") == "00:00:00")
                                            newRow[dc.ColumnName] = dttime.ToString("yyyy-MM-dd");
                                        else
                                            newRow[dc.ColumnName] = dttime.ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                }
                                else
                                {
                                    // Other columns are copied by name, so every later result must
                                    // contain each column of the first.
                                    newRow[dc.ColumnName] = dr[dc.ColumnName];
                                }
                            }
                            dt.Rows.Add(newRow);
                        }
                    }
                }

                return dt;
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return dt;
            }

        }

        public override DataTable GetInstrumentDataStruct()
        {

            // Uses only the first cached file. With no entry in LstFileFullName, indexing [0]
            // throws and the error reaches the caller.
            return sqliteDataBaseService.GetInstrumentDataStruct(new SqliteOpenParams() { StrPath = LstFileFullName[0], StrPwd = StrPwd,autoSql = SqliteFormat.AutoSql },
                    new ConditionParams() { TableName = strTableName });
        }

        /// <summary>
        /// Same as the parameterless overload, but for a table name given by the caller instead of
        /// strTableName.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return sqliteDataBaseService.GetInstrumentDataStruct(new SqliteOpenParams() { StrPath = LstFileFullName[0], StrPwd = StrPwd, autoSql = SqliteFormat.AutoSql },
                    new ConditionParams() { TableName = Tablename });
        }
    }
}
