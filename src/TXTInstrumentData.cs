/*
 * Reads instrument data from plain text files. The constructor follows NormalFileFormatConfig.xml:
 * it copies either one remote file (mode "0") or every file in the source directory that matches
 * the suffix and today's name prefix into a local Cache folder, and records the cached paths. The
 * read methods parse each cached file through TXTService with the same open parameters. They then
 * merge the results into one table shaped like the first file's table. GetInstrumentDataByDate
 * also keeps only rows whose date column is later than strDate.
 */
using CnasSynchrousModel;
using CnasSynchronousCommon;
using CnasSynchronusIDAL;
using CnasSynchronusDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenveRex
{
    /// <summary>
    /// 普通文件数据源
    /// </summary>
    class TXTInstrumentData : InstrumentData
    {
        public string StrLocalPath { get; set; }
        public string StrUser { get; set; }
        public string StrPwd { get; set; }
        public string strTableName { get; set; }
        public string strDateColumn { get; set; }
        public string strDate { get; set; }
        /// <summary>
        /// A new TXTService is created on each access.
        /// </summary>
        public ITXTService txtDatabaseService
        {
            get
            {
                return new TXTService();
            }
        }

        public NormalFileFormatConfig normalFileFormat { get; set; }
        /// <summary>
        /// Filled only by the constructor and null when the source path is null, so the read
        /// methods need a non-null path.
        /// </summary>
        public List<string> LstFileFullName { get; set; }

        public TXTInstrumentData(InstrumentDataSourceInfo dataSourceInfo,Object [] vs)
        {
            // With a null path nothing is initialized: the config, the file list, and the table
            // and date properties all stay null.
            if (dataSourceInfo.Path == null)
            {

            }
            else
            {
                normalFileFormat = FileOperation.GetFormatConfigData<NormalFileFormatConfig>("NormalFileFormatConfig.xml");
                var strSuffix = normalFileFormat.NormalFileSuffix;
                //下载文件
                try
                {
                    LstFileFullName = new List<string>();
                    // Mode "0" copies a single remote file whose cache name comes from the path
                    // alone. Any other mode scans the directory and copies each matching file.
                    if (normalFileFormat.ReadNormalFileMode == "0")
                    {
                        RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);//FTP方式
                        remoteFileCopy.CopyFileFromRemote(strSuffix);

                        //从本地路径读取文件
                     StrLocalPath=FileHelper.getBasePath()+"\\Cache\\"+ Regex.Replace(dataSourceInfo.Path, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "").Replace("\\","") + strSuffix;

                        // The vs items are read only after the copy succeeds. If copying throws,
                        // the catch leaves the table, date column and date value null.
                        strTableName = vs[0].ToString();
                        strDateColumn = vs[1].ToString();
                        strDate = vs[2].ToString();

                        // The cache name removes spaces, brackets, underscores, colons, dots and
                        // the other listed punctuation, then backslashes, and appends the suffix.
                        // For example, path D:\data\a.txt with suffix .txt becomes Ddataatxt.txt
                        // under Cache.
                        LstFileFullName.Add(StrLocalPath);
                    }
                    else {
                        // The path is listed as a local directory with DirectoryInfo, so it must
                        // be reachable as a folder from this machine.
                        DirectoryInfo root = new DirectoryInfo(dataSourceInfo.Path);
                        foreach (FileInfo f in root.GetFiles())
                        {
                            string strFileName = f.Name;
                            string strExtension = f.Extension;

                            // FileInfo.Extension includes the leading dot, so the suffix must
                            // include it too, as in ".txt". Both sides are lowercased. The name
                            // must start with the current time in NormalFileNameFormat, so with
                            // yyyyMMdd only names beginning with today's date match.
                            if (strExtension.ToLower() == strSuffix.ToLower() && strFileName.StartsWith(DateTime.Now.ToString(normalFileFormat.NormalFileNameFormat))) {
                                RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);//FTP方式
                                // The file name is joined to the directory path before stripping,
                                // so files in one directory get different cache names unless they
                                // differ only in stripped characters.
                                remoteFileCopy.CopyFileFromRemote(strSuffix, strFileName);

                                //从本地路径读取文件
                                LstFileFullName.Add(FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path+ strFileName, "[ \\[ \\] \\^ \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "").Replace("\\", "") + strSuffix);
                            
                            }
                        }
                        // These are set after the loop, so they are filled even when no file
                        // matched.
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
        }

        /// <summary>
        /// 根据常见的连接信息从远程获取TXT
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string,DataTable> GetInstrumentData()
        {
            List<DataTable> lstdt = new List<DataTable>();
            foreach (var strFileFullName in LstFileFullName)
            {
                // StartLineIndex falls back to 0 when the configured text is not a number.
                // IfCustomCreateDateColumn is true only when the config value is exactly "0".
                Dictionary<string,DataTable> objTable = txtDatabaseService.GetInstrumentData(new TXTOpenParams()
                {
                    StrPath = strFileFullName,
                    TxtFileMode = normalFileFormat.NormalFileDataMode,
                    SplitType = normalFileFormat.NormalFileSplitType,//txt文件数据分割方式
                    StartLineIndex = ChangeStringToInt(normalFileFormat.NormalFileStartLineIndex),
                    Suffix = normalFileFormat.NormalFileSuffix,
                    FileNameFormat = normalFileFormat.NormalFileNameFormat,
                    IfCustomCreateDateColumn = normalFileFormat.IfCustomCreateDateColumn == "0"
                });
                // The service gives its one table under the key "TXT".
                DataTable dt = objTable["TXT"];
                lstdt.Add(dt);
            }
            //防止程序把所有的数据当做新增数据下发
            DataTable dtnew = new DataTable();
            if (lstdt.Count > 0) {
                // Clone copies the first table's columns but no rows. ItemArray then assigns
                // values by position, so later files need the same column order, and a row with
                // more values than columns throws. With no files, the result is an empty table
                // with no columns.
                dtnew = lstdt[0].Clone();
                foreach (DataTable dt in lstdt) {
                    foreach (DataRow dr in dt.Rows) {
                        DataRow drNew = dtnew.NewRow();
                        drNew.ItemArray = dr.ItemArray;
                        dtnew.Rows.Add(drNew);
                    }
                }
            }
            return new Dictionary<string, DataTable>() { { "TXT", dtnew} };
        }

        public override DataTable GetInstrumentDataByDate()
        {

            DataTable dtresult = new DataTable();
            try
            {                
                List<DataTable> lstdt = new List<DataTable>();
                foreach (var strFileFullName in LstFileFullName)
                {
                    // No condition is passed to the service; filtering below uses the stored
                    // column and value.
                    DataTable dt = txtDatabaseService.GetInstrumentDataByDate(
                        new TXTOpenParams()
                        {
                            StrPath = strFileFullName,
                            TxtFileMode = normalFileFormat.NormalFileDataMode,
                            SplitType = normalFileFormat.NormalFileSplitType,//txt文件数据分割方式
                            StartLineIndex = ChangeStringToInt(normalFileFormat.NormalFileStartLineIndex),
                            Suffix = normalFileFormat.NormalFileSuffix,
                            FileNameFormat = normalFileFormat.NormalFileNameFormat,
                            IfCustomCreateDateColumn = normalFileFormat.IfCustomCreateDateColumn == "0"
                    },
                        new ConditionParams()
                        {

                        });
                    lstdt.Add(dt);

                }

                if (lstdt.Count > 0)
                {
                    dtresult = lstdt[0].Clone();

                    foreach (DataTable dt in lstdt)
                    {
                        // The filter is built as text: column TestTime with strDate X gives
                        // TestTime>'X'. On a string column this compares text, so matches depend
                        // on both sides using the same format.
                        DataRow[] drfilter = dt.Select(string.Format("{0}>'{1}'", strDateColumn, strDate));
                        foreach (DataRow dr in drfilter)
                        {
                            DataRow drnew = dtresult.NewRow();

                            foreach (DataColumn dc in dtresult.Columns)
                            {
                                // A failure on one column is swallowed, which leaves that cell at
                                // its default (DBNull unless a DefaultValue is set).
                                try
                                {
                                    // The date column is matched ignoring case. Text that
                                    // DateTime.TryParse accepts is copied unchanged, and other
                                    // text is parsed with NormalFileDateColumnFormat under zh-CN.
                                    if (dc.ColumnName.ToLower() == strDateColumn.ToLower())
                                    {
                                        DateTime objDate = DateTime.Now;
                                        if (DateTime.TryParse(dr[dc.ColumnName].ToString(), out objDate))
                                        {
                                            drnew[dc.ColumnName] = dr[dc.ColumnName].ToString();
                                        }
                                        else
                                        {
                                            DateTime dateTime = DateTime.ParseExact(dr[dc.ColumnName].ToString(), normalFileFormat.NormalFileDateColumnFormat, new CultureInfo("zh-CN", true));

                                            // A value at exactly 00:00:00 is written as
                                            // yyyy-MM-dd, while one at 08:30:00 keeps its time as
                                            // yyyy-MM-dd HH:mm:ss.
                                            if (dateTime.ToString("HH:mm:ss") == "00:00:00")
                                                drnew[dc.ColumnName] = dateTime.ToString("yyyy-MM-dd");
                                            else
                                                drnew[dc.ColumnName] = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                                        }
                                    }
                                    else
                                    {
                                        drnew[dc.ColumnName] = dr[dc.ColumnName];
                                    }
                                }
                                catch {
                                }
                            }
                            // A second, culture-sensitive text comparison on the rewritten date
                            // decides whether the row is kept. An empty or DBNull cell formats as
                            // "" and is dropped.
                            if (0 < string.Format("{0}", drnew[strDateColumn]).CompareTo(strDate))
                            {
                                dtresult.Rows.Add(drnew);
                            }
                        }
                    }
                }
            }
            catch(Exception ex) {
                // On error, whatever rows were already added are returned.
                AppLog.Info("读取数据时发生异常");
                AppLog.Error(ex.Message);
            }
            AppLog.Info("读取数据完成，准备返回");
            return dtresult;
        }

        public override DataTable GetInstrumentDataStruct()
        {
            List<DataTable> lstdt = new List<DataTable>();
            foreach (var strFileFullName in LstFileFullName)
            {
                // This reads full data, not only the schema: the result holds every row of every
                // file, merged as in GetInstrumentData.
                Dictionary<string,DataTable> objTable = txtDatabaseService.GetInstrumentData(new TXTOpenParams()
                {
                    StrPath = strFileFullName,
                    TxtFileMode = normalFileFormat.NormalFileDataMode,
                    SplitType = normalFileFormat.NormalFileSplitType,//txt文件数据分割方式
                    StartLineIndex = ChangeStringToInt(normalFileFormat.NormalFileStartLineIndex),
                    Suffix = normalFileFormat.NormalFileSuffix,
                    FileNameFormat = normalFileFormat.NormalFileNameFormat,
                    IfCustomCreateDateColumn = normalFileFormat.IfCustomCreateDateColumn == "0"
                });

            DataTable dt = objTable["TXT"];
            lstdt.Add(dt);
            }
            //防止程序把所有的数据当做新增数据下发
            DataTable dtnew = new DataTable();
            // Only the merge is guarded, so an exception while reading a file above reaches the
            // caller.
            try
            {
                if (lstdt.Count > 0)
                {
                    dtnew = lstdt[0].Clone();
                    foreach (DataTable dt in lstdt)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            DataRow drNew = dtnew.NewRow();
                            drNew.ItemArray = dr.ItemArray;
                            dtnew.Rows.Add(drNew);
                        }
                    }
                }
            }
            catch (Exception ex) {
                AppLog.Error(ex.Message);
            }
            return dtnew;
        }

        private int ChangeStringToInt(string strValue)
        {
            // TryParse sets iValue to 0 on failure, so "3" gives 3, while "", null or "abc" give
            // 0.
            int iValue = 0;
            int.TryParse(strValue, out iValue);
            return iValue;
        }

        /// <summary>
        /// A text source has one table, so the name changes nothing.
        /// </summary>
        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            return GetInstrumentDataStruct();
        }
    }
}
