/*
 * Copies a data source file, local or on a Windows share, into the application's Cache folder
 * under a name flattened from its path. CopyFileFromRemote is the entry point. For host paths it
 * first logs on to the host with net use through Connect, then builds the cache file name and
 * hands the copy to Transport. Transport and DeleteDir log and swallow their errors, while Connect
 * logs and rethrows. The instance holds only the InstrumentDataSourceInfo whose Path, DsPathType
 * and remote credentials drive the copy.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;


namespace ZenveRex
{
    /// <summary>
    /// 远程文件复制
    /// </summary>
    public class RemoteFileCopy
    {
        public InstrumentDataSourceInfo SyncInstrumentDSInfo { get; set; }
        public RemoteFileCopy(InstrumentDataSourceInfo SyncInstrumentDSInfo)
        {
            this.SyncInstrumentDSInfo = SyncInstrumentDSInfo;
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="strPath">文件路径</param>
        /// <returns></returns>
        public bool isExistFile(string strPath)
        {
            if (File.Exists(strPath)) return true;
            else return false;
        }

        /// <summary>
        /// 取出远程文件到缓存区
        /// </summary>
        public void CopyFileFromRemote(string strPathSuffix, string stAutoFileName = null)
        {
            //截取出主机名
            if (SyncInstrumentDSInfo.Path == null)
                return;
            // With empty entries removed, the first part is the host name for a path such as
            // \\pc1\share\a.db. For a local path it is the drive, which is used only when
            // DsPathType is Host.
            string[] strPathParts = SyncInstrumentDSInfo.Path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            if (strPathParts.Length > 0)
            {

                AppLog.Error("CopyFileFromRemote打印日志 " + SyncInstrumentDSInfo.DsPathType.ToString());
                AppLog.Error("CopyFileFromRemote打印日志 " + PathType.Host.ToString());
                AppLog.Error("CopyFileFromRemote打印日志 " + SyncInstrumentDSInfo.RemoteUser);
                AppLog.Error("CopyFileFromRemote打印日志 " + SyncInstrumentDSInfo.RemoteUser);
                AppLog.Error("CopyFileFromRemote打印日志 " + strPathParts[0]);


                if(SyncInstrumentDSInfo.DsPathType == PathType.Host)
                {
                    // Logs on to \\host only when the source is a host path, with the remote user
                    // name and password.
                    Connect(@"\\" + strPathParts[0], SyncInstrumentDSInfo.RemoteUser, SyncInstrumentDSInfo.RemotePwd);
                }

                AppLog.Error("CopyFileFromRemote打印日志 " + PathType.Host.ToString());
                string localPath = SyncInstrumentDSInfo.Path;
                string localCachePath = Path.Combine(FileHelper.getBasePath(),"Cache");
                // The cache name is the source path with spaces, ASCII and full-width punctuation
                // and all backslashes removed, plus the suffix. For example, \\pc1\share\a.db with
                // suffix .db becomes pc1shareadb.db.
                string localSaveFile = Regex.Replace(SyncInstrumentDSInfo.Path, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").Replace("\\", "") + strPathSuffix;

                if (stAutoFileName != null)
                {
                    // A path without an extension is treated as a folder and the file name is
                    // appended to it. Otherwise the path is used as given, and stAutoFileName has
                    // no effect.
                    if(Path.GetExtension(localPath) == "")
                    {
                        localPath = localPath + "\\" + stAutoFileName;
                    }
                    // Because backslashes are stripped, this equals the flattened Path followed by
                    // the flattened file name, the same name SQLiteInstrumentData computes for its
                    // cache list.
                    localSaveFile = Regex.Replace(localPath, @"[ \[ \] \^ \-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").Replace("\\", "") + strPathSuffix;
                    // In this branch any older cached copy is removed first. Transport also
                    // deletes an existing target before writing.
                    if(File.Exists(Path.Combine(localCachePath, localSaveFile)))
                    {
                        File.Delete(Path.Combine(localCachePath, localSaveFile));
                    }
                }

                // The copy is attempted whatever Connect returned, and Transport reports nothing
                // back, so failures show up only in the log or as a missing cache file.
                Transport(localPath, localCachePath,  localSaveFile);
            }
            else
            {
                // Reached when Path consists only of backslashes, in which case nothing is copied.
                AppLog.Error("未能正确获得解析后的远程主机名");
                return;
            }
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="file"></param>
        public static void DeleteDir(string file)
        {
            // Deletes files at each level, handles subfolders through nested calls and then
            // removes the emptied folder. A nested call logs and absorbs its own error, so the
            // parent goes on with its remaining entries.
            try
            {
                //去除文件夹和子文件的只读属性
                //去除文件夹的只读属性
                DirectoryInfo fileInfo = new DirectoryInfo(file);
                fileInfo.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                //去除文件的只读属性
                File.SetAttributes(file, FileAttributes.Normal);
                //判断文件夹是否还存在
                if (Directory.Exists(file))
                {
                    foreach (string f in Directory.GetFileSystemEntries(file))
                    {
                        if (File.Exists(f))
                        {
                            //如果有子文件删除文件
                            File.Delete(f);
                            Console.WriteLine(f);
                        }
                        else
                        {
                            //循环递归删除子文件夹
                            DeleteDir(f);
                        }
                    }
                    //删除空文件夹
                    Directory.Delete(file);
                }
            }
            catch (Exception ex) // 异常处理
            {
                AppLog.Error(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Runs net use for the share and reports success when net writes nothing to standard
        /// error; the exit code is not checked. Standard input is closed right after start so net
        /// cannot wait for a typed answer, and the loop polls once a second until the process
        /// exits.
        /// </summary>
        public bool Connect(string remoteHostWithShareDirectory, string userName, string passWord)
        {
            bool IfSucceed = false;
            Process process = new Process();
            try
            {

                process.StartInfo.FileName = "net.exe";
                process.StartInfo.Arguments = "use " + QuoteArgument(remoteHostWithShareDirectory) + " " + QuoteArgument(passWord) + " /User:" + QuoteArgument(userName);
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                process.StandardInput.Close();
                while (!process.HasExited)
                {
                    process.WaitForExit(1000);
                }
                string errormsg = process.StandardError.ReadToEnd();
                process.StandardError.Close();
                if (string.IsNullOrEmpty(errormsg))
                {
                    IfSucceed = true;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                // Unlike the other helpers here, Connect rethrows after logging, so a failure to
                // start net.exe reaches the caller of CopyFileFromRemote.
                throw ex;
            }
            finally
            {
                process.Close();
                process.Dispose();
            }
            return IfSucceed;
        }

        private static string QuoteArgument(string value)
        {
            // Wraps the value in double quotes after removing any embedded ones. A null becomes ""
            // and ab"c becomes "abc", so a value cannot end its quoted argument early.
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }

        /// <summary>
        /// Copies src to dst\fileName in 1 KB chunks, replacing any existing file and keeping src's
        /// last-write time, which a text source reads as CreateDate. All errors are
        /// logged and swallowed, so a failed copy leaves no file or a partial file without telling
        /// the caller.
        /// </summary>
        public static void Transport(string src, string dst, string fileName)
        {
            AppLog.Error("CopyFileFromRemote src 打印日志 " + src);
            AppLog.Error("CopyFileFromRemote dst 打印日志 " + dst);
            AppLog.Error("CopyFileFromRemote fileName 打印日志 " + fileName);
            FileStream inFileStream = null;
            FileStream outFileStream = null;
            try
            {
                // FileShare.ReadWrite lets the source be opened even while another process holds
                // it open for reading or writing.
                inFileStream = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (!Directory.Exists(dst))
                {
                    Directory.CreateDirectory(dst);
                }
                dst = Path.Combine(dst, fileName);

                AppLog.Error("CopyFileFromRemote dst 打印日志 " + dst);

                // Errors while clearing attributes or deleting are ignored here, and
                // FileMode.Create below still truncates a file that could not be deleted.
                if (File.Exists(dst))
                {
                    try
                    {
                        File.SetAttributes(dst, FileAttributes.Normal);
                        File.Delete(dst);
                    }
                    catch { }
                }

                outFileStream = new FileStream(dst, FileMode.Create);
                // Copies in 1024-byte blocks until Read returns 0 at the end of the file.
                byte[] arrByte = new byte[1024];
                int length;
                while ((length = inFileStream.Read(arrByte, 0, arrByte.Length)) > 0)
                {
                    outFileStream.Write(arrByte, 0, length);
                }
                if (outFileStream != null)
                    outFileStream.Flush();
                outFileStream.Close();
                File.SetLastWriteTime(dst, File.GetLastWriteTime(src));
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return;
            }
            finally
            {
                inFileStream?.Close();
                inFileStream?.Dispose();
                outFileStream?.Close();
                outFileStream?.Dispose();
            }
        }
    }
}
