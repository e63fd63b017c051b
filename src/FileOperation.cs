/*
 * Stores the application's local settings as files under the base path. Database connection
 * records, the operation password, the synchronized instrument list and balance data go to the
 * Data folder. There they are serialized to XML and then encrypted with one shared salt. Format
 * configurations go to the DataConfig folder as plain XML. Each getter logs exceptions instead of
 * throwing, and each saver returns false when any step throws. A Save and its matching Get must
 * use the same file name and the same encryption step, or the data will not read back.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows;

namespace ZenveRex
{
    public class FileOperation
    {
        /// <summary>
        /// Every Encrypt and Decrypt call in this class uses this value. Files written with one
        /// value are read back only with that same value.
        /// </summary>
        private const string EncryptSalt = "ENCRYPTION_SALT_PLACEHOLDER";

        /// <summary>
        /// Folder for the encrypted .mes files. Static readonly fields are set once, in textual
        /// order, when the class is first used.
        /// </summary>
        private static readonly string strLocalConfigPath = FileHelper.getBasePath() + @"\Data\";
        private static readonly string strLocalDocumentPath = FileHelper.getBasePath() + @"\Document\";

        /// <summary>
        /// Fallback operation password, decrypted once when the class is first used. The
        /// InitalOperationPwd app setting must exist. If it is absent, ToString() on null throws
        /// inside the type initializer, and every static member of FileOperation then fails with
        /// TypeInitializationException.
        /// </summary>
        private static readonly string strInitalPwd = EncryptionOperation.Decrypt(ConfigurationManager.AppSettings["InitalOperationPwd"].ToString(), EncryptSalt);

        /// <summary>
        /// Starts from a new DataBaseInfo and replaces it only when the file text is non-empty and
        /// decrypts and deserializes without throwing. On any exception the default object is
        /// returned and the error is only logged.
        /// </summary>
        public static DataBaseInfo GetLocalCnasDB()
        {
            DataBaseInfo dataBase = new DataBaseInfo();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalConfigPath, "SyncCnasDataBase.mes");
                if (strFileText != "")
                {
                    string strConect = EncryptionOperation.Decrypt(strFileText, EncryptSalt);
                    dataBase = FileHelper.DeserializeToObject<DataBaseInfo>(strConect);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dataBase;
        }

        /// <summary>
        /// Mirrors GetLocalCnasDB in reverse: serialize, then encrypt, then write. The getter
        /// decrypts before it deserializes, so the order of these steps must stay the same in both
        /// methods.
        /// </summary>
        public static bool SaveLocalCnasDB(DataBaseInfo dataBase)
        {
            bool flag = false;
            try
            {
                string strBase = FileHelper.SerializeToXml(dataBase);
                string strConect = EncryptionOperation.Encrypt(strBase, EncryptSalt);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalConfigPath, "SyncCnasDataBase.mes", strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// Same pattern as GetLocalCnasDB, but reads SyncPlatDataBase.mes, so the platform
        /// connection is stored separately from the CNAS one.
        /// </summary>
        public static DataBaseInfo GetLocalPlatFormDB()
        {
            DataBaseInfo dataBase = new DataBaseInfo();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalConfigPath, "SyncPlatDataBase.mes");
                if (strFileText != "")
                {
                    string strConect = EncryptionOperation.Decrypt(strFileText, EncryptSalt);
                    dataBase = FileHelper.DeserializeToObject<DataBaseInfo>(strConect);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return dataBase;
        }

        public static bool SaveLocalPlatDB(DataBaseInfo dataBase)
        {
            bool flag = false;
            try
            {
                string strBase = FileHelper.SerializeToXml(dataBase);
                string strConect = EncryptionOperation.Encrypt(strBase, EncryptSalt);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalConfigPath, "SyncPlatDataBase.mes", strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// Falls back to strInitalPwd in three cases: the file text is empty, the file decrypts to
        /// an empty string, or any step throws.
        /// </summary>
        public static string GetLocalOperationPwd()
        {
            string strConect = "";
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalConfigPath, "SyncOperationPwd.mes");
                if (strFileText != "")
                {
                    strConect = EncryptionOperation.Decrypt(strFileText, EncryptSalt);
                    if (strConect == "")
                        strConect = strInitalPwd;
                }
                else
                {
                    // Only the empty-file case writes the initial password back, so the next call
                    // finds a stored file. The empty-decrypt case and the exception case persist
                    // nothing.
                    strConect = strInitalPwd;
                    SaveLocalOperationPwd(strInitalPwd);
                }
            }
            catch (Exception ex)
            {
                strConect = strInitalPwd;
                AppLog.Error(ex.Message);
            }
            return strConect;
        }

        /// <summary>
        /// Encrypts the plain password with the shared salt so that GetLocalOperationPwd can
        /// decrypt it back.
        /// </summary>
        public static bool SaveLocalOperationPwd(string strPwd)
        {
            bool flag = false;
            try
            {
                string strConect = EncryptionOperation.Encrypt(strPwd, EncryptSalt);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalConfigPath, "SyncOperationPwd.mes", strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// Decrypts and deserializes the list that SaveLocalSyncInStrumentData writes. Empty file
        /// text or any exception yields an empty list.
        /// </summary>
        public static List<SyncInstrumentItemInfo> GetLocalSyncInStrumentData()
        {
            List<SyncInstrumentItemInfo> syncInstrumentItemInfos = new List<SyncInstrumentItemInfo>();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalConfigPath, "SyncInStrumentData.mes");
                if (strFileText != "")
                {
                    string strConect = EncryptionOperation.Decrypt(strFileText, EncryptSalt);
                    syncInstrumentItemInfos = FileHelper.DeserializeToObject<List<SyncInstrumentItemInfo>>(strConect);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return syncInstrumentItemInfos;
        }

        /// <summary>
        /// Reads the same SyncInStrumentData.mes file but deserializes the raw file text directly,
        /// with no decryption step.
        /// </summary>
        public static List<SyncInstrumentItemInfo> GetLocalSyncInStrumentData_NoDecrypt()
        {
            List<SyncInstrumentItemInfo> syncInstrumentItemInfos = new List<SyncInstrumentItemInfo>();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalConfigPath, "SyncInStrumentData.mes");
                if (strFileText != "")
                {
                    syncInstrumentItemInfos = FileHelper.DeserializeToObject<List<SyncInstrumentItemInfo>>(strFileText);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return syncInstrumentItemInfos;
        }

        /// <summary>
        /// Stores the whole list as one encrypted XML document, which GetLocalSyncInStrumentData
        /// reads.
        /// </summary>
        public static bool SaveLocalSyncInStrumentData(List<SyncInstrumentItemInfo> lstSyncInstrument)
        {
            bool flag = false;
            try
            {
                string strBase = FileHelper.SerializeToXml(lstSyncInstrument);
                string strConect = EncryptionOperation.Encrypt(strBase, EncryptSalt);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalConfigPath, "SyncInStrumentData.mes", strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// Balance data follows the same encrypted round trip as the instrument list, using
        /// SyncBalanceData.mes. An empty file or a failure yields an empty list.
        /// </summary>
        public static List<SyncBalanceItem> GetLocalBalanceData()
        {
            List<SyncBalanceItem> syncBalanceItems = new List<SyncBalanceItem>();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalConfigPath, "SyncBalanceData.mes");
                if (strFileText != "")
                {
                    string strConect = EncryptionOperation.Decrypt(strFileText, EncryptSalt);
                    syncBalanceItems = FileHelper.DeserializeToObject<List<SyncBalanceItem>>(strConect);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return syncBalanceItems;
        }

        public static bool SaveLocalBalanceData(List<SyncBalanceItem> lstBalanceData)
        {
            bool flag = false;
            try
            {
                string strBase = FileHelper.SerializeToXml(lstBalanceData);
                string strConect = EncryptionOperation.Encrypt(strBase, EncryptSalt);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalConfigPath, "SyncBalanceData.mes", strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }

        /// <summary>
        /// Folder for the unencrypted format configurations. It is declared after the methods
        /// above, but as a static readonly field it is still set before any static member runs.
        /// </summary>
        private static readonly string strLocalDataConfigPath = FileHelper.getBasePath() + @"\DataConfig\";

        public static SystemFormatConfig GetSystemFormatConfigData()
        {
            SystemFormatConfig systemFormatConfig = new SystemFormatConfig();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalDataConfigPath, "SystemFormatConfig.xml");
                if (strFileText != "")
                    systemFormatConfig = FileHelper.DeserializeToObject<SystemFormatConfig>(strFileText);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return systemFormatConfig;
        }

        /// <summary>
        /// The file name is the instrument code plus ".xml"; for example, code "A1" reads
        /// DataConfig\A1.xml. An empty file or a failure returns a new SystemFormatConfig.
        /// </summary>
        public static SystemFormatConfig GetSystemFormatConfigData(string strInstrumentCode)
        {
            SystemFormatConfig systemFormatConfig = new SystemFormatConfig();
            try
            {
                string strFileText = FileHelper.GetLocalFile(FileOperation.strLocalDataConfigPath, strInstrumentCode + ".xml");
                if (strFileText != "")
                    systemFormatConfig = FileHelper.DeserializeToObject<SystemFormatConfig>(strFileText);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return systemFormatConfig;
        }

        /// <summary>
        /// FileName is given without an extension and ".xml" is appended. Passing an instrument
        /// code writes the file the one-argument getter reads. Passing "SystemFormatConfig" writes
        /// the file the parameterless getter reads.
        /// </summary>
        public static bool SaveSystemFormatConfigData(SystemFormatConfig systemFormatConfig, string FileName)
        {
            bool flag = false;
            try
            {
                string strConect = FileHelper.SerializeToXml(systemFormatConfig);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalDataConfigPath, FileName + ".xml", strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }


        /// <summary>
        /// The caller passes the full file name including its extension. Unlike the other getters
        /// there is no empty-text check. On any exception it returns default(T), which is null for
        /// class types, so callers that use the result directly need the file to exist and parse.
        /// </summary>
        public static T GetFormatConfigData<T>(string strFileName)
        {
            try
            {
                var result = FileHelper.GetLocalFile(FileOperation.strLocalDataConfigPath, strFileName);
                return FileHelper.DeserializeToObject<T>(result);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return default(T);
            }

        }


        /// <summary>
        /// Nothing is encrypted. GetFormatConfigData&lt;T&gt; reads the data back only if both
        /// methods are given the same full file name.
        /// </summary>
        public static bool SaveFormatConfigData<T>(T t, string strFileName)
        {
            bool flag = false;
            try
            {
                string strConect = FileHelper.SerializeToXml(t);
                flag = FileHelper.SaveLocalFile(FileOperation.strLocalDataConfigPath, strFileName, strConect);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            return flag;
        }
    }
}
