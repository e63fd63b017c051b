/*
 * Reads instrument records from Excel workbooks that are first copied into a Cache folder under
 * the base path. The constructor loads ExcelFormatConfig.xml and builds the list of cached paths.
 * That list holds the one configured file, or every .xls/.xlsx file in the source folder whose
 * name starts with today's date. The constructor also stores the table name, date column and date
 * value from vs. The read methods then query each cached path through the Excel service and merge
 * the per-file tables into one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CnasSynchrousModel;
using System.IO;
using CnasSynchronusIDAL;
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenveRex
{
    /// <summary>
    /// excel文件类
    /// </summary>
    public class ExcelInstrumentData : InstrumentData
    {
        /// <summary>
        /// Excel文件本地路径
        /// </summary>
        public string StrLocalPath { get; set; }

        public string strTableName { get; set; }
        public string strDateColumn { get; set; }

        public string strDate { get; set; }

        public List<string> LstFileFullName { get; set; } = new List<string>();

        /// <summary>
        /// excel数据库服务
        /// </summary>
        public IExcelService dataBaseService
        {
            // Each access builds a new ExcelDBService, so each file read in the loops below uses
            // its own instance.
            get
            {
                return new ExcelDBService();
            }
        }

        /// <summary>
        /// Excel格式定义类
        /// </summary>
        public ExcelFormatConfig ExcelFormat { get; set; }

        /// <summary>
        /// excel数据类构造函数
        /// </summary>
        public ExcelInstrumentData(InstrumentDataSourceInfo dataSourceInfo, object[] vs)
        {
            // With no path the constructor stops before ExcelFormat is loaded, leaving it null and
            // LstFileFullName empty. As a result, GetInstrumentData returns an empty dictionary,
            // GetInstrumentDataByDate an empty table and GetInstrumentDataStruct null.
            if (dataSourceInfo.Path == null)
            {
                return;
            }
            ExcelFormat = FileOperation.GetFormatConfigData<ExcelFormatConfig>("ExcelFormatConfig.xml");
            try
            {
                LstFileFullName = new List<string>();
                if (ExcelFormat.ReadExcelFileMode == "0") //单文件模式
                {
                    RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);
                    remoteFileCopy.CopyFileFromRemote(".xls", null);
                    // The cache name is derived from the source path. The regex drops each
                    // character in its class, such as spaces, ':', '-' and '.', then Replace
                    // removes the backslashes, so path D:\data\a-b becomes Ddataab.xls in the
                    // Cache folder.
                    StrLocalPath = FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\" + "\"‘’“”-]", "").Replace(@"\", "") + ".xls";
                    // vs needs at least three items. With fewer, the IndexOutOfRangeException is
                    // caught and logged before the path is added, so LstFileFullName stays empty.
                    strTableName = vs[0].ToString();
                    strDateColumn = vs[1].ToString();
                    strDate = vs[2].ToString();
                    LstFileFullName.Add(StrLocalPath);
                }
                else //多文件模式
                {
                    DirectoryInfo theDir = new DirectoryInfo(dataSourceInfo.Path??"");
                    foreach (FileInfo file in theDir.GetFiles())
                    {
                        var fname = file.Name;//文件名，
                        var extentname = file.Extension; //文件扩展名
                        // Keeps .xls and .xlsx files, compared case-insensitively, whose names
                        // start with the current local date formatted by ExcelFileNameFormat. With
                        // format yyyyMMdd, only names prefixed by today's eight digits match.
                        if ((extentname.ToLower() == ".xls" || extentname.ToLower() == ".xlsx") && fname.StartsWith(DateTime.Now.ToString(ExcelFormat.ExcelFileNameFormat)))
                        {
                            RemoteFileCopy remoteFileCopy = new RemoteFileCopy(dataSourceInfo);
                            remoteFileCopy.CopyFileFromRemote(".xls", fname);
                            // The file name is joined to the path before stripping, and .xls is
                            // appended even for .xlsx sources, so a.xlsx in D:\data\ becomes
                            // Ddataaxlsx.xls.
                            LstFileFullName.Add(FileHelper.getBasePath() + "\\Cache\\" + Regex.Replace(dataSourceInfo.Path + fname, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\" + "\"‘’“”-]", "").Replace(@"\", "") + ".xls");
                        }
                    }
                    strTableName = vs[0].ToString();
                    strDateColumn = vs[1].ToString();
                    strDate = vs[2].ToString();
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged; the object is still created with whatever paths were
                // added before the exception.
                AppLog.Error(ex.Message);
            }
        }

        /// <summary>
        /// 获取业务的数据源数据
        /// </summary>
        public override Dictionary<string, DataTable> GetInstrumentData()
        {
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            if (LstFileFullName == null)
            {
                return dataTable;
            }
            foreach (var strLocalPath in LstFileFullName)
            {
                try
                {
                    var dicData = dataBaseService.GetInstrumentData(new ExcelOpenParams { StrPath = strLocalPath, ExcelFileVersion = ExcelFormat.ExcelFileVersion, autoSql = ExcelFormat.AutoSql });
                    // The first file that returns a key supplies the table object itself; later
                    // files with the same key have their rows appended to it.
                    foreach (var key in dicData.Keys)
                    {
                        if(!dataTable.ContainsKey(key))
                        {
                            dataTable.Add(key, dicData[key]);
                        }
                        else
                        {
                            foreach (DataRow dr in dicData[key].Rows)
                            {
                                DataRow dataRow = dataTable[key].NewRow();
                                // ItemArray copies values by position, not by name, so files
                                // sharing a key need the same column order and no more columns
                                // than the first file's table.
                                dataRow.ItemArray = dr.ItemArray;
                                dataTable[key].Rows.Add(dataRow);
                            }
                        }
                    }
                }
                catch
                {
                    // A file that throws is skipped, but rows it already appended to a shared
                    // table stay in the result.
                    continue;
                }
            }

            return dataTable;
        }
        /// <summary>
        /// Runs the date-filtered query (strTableName, strDateColumn, strDate) on each cached file
        /// and concatenates all rows into one table shaped like the first file's result.
        /// </summary>
        public override DataTable GetInstrumentDataByDate()
        {
            DataTable dataTable = new DataTable();
            try
            {
                List<DataTable> dataTables = new List<DataTable>();
                foreach (var strLocalPath in LstFileFullName)
                {
                    // If any file's query throws, control reaches the outer catch before dataTable
                    // is replaced, so no rows from any file are returned.
                    DataTable dt = dataBaseService.GetInstrumentDataByDate(new ExcelOpenParams { StrPath = strLocalPath, ExcelFileVersion = ExcelFormat.ExcelFileVersion, autoSql = ExcelFormat.AutoSql },new ConditionParams { TableName=strTableName, DateColumn =strDateColumn,DateValue=strDate });
                    dataTables.Add(dt);
                }
                if (dataTables.Count > 0)
                {
                    // Only the first result's columns are kept. Values are copied by column name,
                    // so a column missing from a later file fails inside the per-cell try and that
                    // cell stays unset.
                    dataTable = dataTables[0].Clone();
                    foreach (DataTable dt in dataTables)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            DataRow dataRow = dataTable.NewRow();
                            
                            foreach (DataColumn dc in dataTable.Columns)
                            {
                                try
                                {
                                    // The date column is matched ignoring case. Text that
                                    // DateTime.TryParse accepts under the current culture is
                                    // stored unchanged. Other text must match
                                    // ExcelFileDateColumnFormat exactly and is stored as
                                    // yyyy-MM-dd at midnight, otherwise as yyyy-MM-dd HH:mm:ss.
                                    if (dc.ColumnName.ToLower() == strDateColumn.ToLower())
                                    {
                                        DateTime parsedDate = DateTime.Now;
                                        if (DateTime.TryParse(dr[dc.ColumnName].ToString(), out parsedDate))
                                        {
                                            dataRow[dc.ColumnName] = dr[dc.ColumnName].ToString();
                                            continue;
                                        }
                                        else
                                        {
                                            DateTime dateTime = DateTime.ParseExact(dr[dc.ColumnName].ToString(), ExcelFormat.ExcelFileDateColumnFormat, new CultureInfo("zh-CN", true));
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
                                catch { continue; }
                            }                         
                           
                           
                            dataTable.Rows.Add(dataRow);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                AppLog.Info("读取数据时发生异常");
                AppLog.Error(ex.Message);
            }
            AppLog.Info("读取数据完成，准备返回");
            return dataTable;
        }
        /// <summary>
        /// Builds the same merged dictionary as GetInstrumentData and returns the first entry the
        /// dictionary enumerates, rows included. It returns null when no file yields a table.
        /// </summary>
        public override DataTable GetInstrumentDataStruct()
        {          
            Dictionary<string, DataTable> dataTable = new Dictionary<string, DataTable>();
            if (LstFileFullName == null)
            {
                return null;
            }
            foreach (var strLocalPath in LstFileFullName)
            {
                try
                {
                    var dicData = dataBaseService.GetInstrumentData(new ExcelOpenParams { StrPath = strLocalPath, ExcelFileVersion = ExcelFormat.ExcelFileVersion, autoSql = ExcelFormat.AutoSql });
                    foreach (var key in dicData.Keys)
                    {
                        if (!dataTable.ContainsKey(key))
                        {
                            dataTable.Add(key, dicData[key]);
                        }
                        else
                        {
                            foreach (DataRow dr in dicData[key].Rows)
                            {
                                DataRow dataRow = dataTable[key].NewRow();
                                dataRow.ItemArray = dr.ItemArray;
                                dataTable[key].Rows.Add(dataRow);
                            }
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }
            return dataTable.Count > 0 ? dataTable.First().Value : null;
        }

        public override DataTable GetInstrumentDataStruct(string Tablename)
        {
            // Only the parameterless overload is supported; this one always throws.
            throw new NotSupportedException();
        }
    }
}
