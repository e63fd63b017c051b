using System;
using System.IO;
using System.Xml.Serialization;

namespace CnasSynchronousCommon
{
    public static class FileHelper
    {
        /// <summary>The program's base folder, ending in a separator.</summary>
        public static string getBasePath()
        {
            string strPath = AppDomain.CurrentDomain.BaseDirectory;
            return strPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? strPath : strPath + Path.DirectorySeparatorChar;
        }

        /// <summary>The file's text, or "" when it is missing.</summary>
        public static string GetLocalFile(string strDir, string strFileName)
        {
            string strPath = Path.Combine(strDir, strFileName);
            return File.Exists(strPath) ? File.ReadAllText(strPath) : "";
        }

        public static bool SaveLocalFile(string strDir, string strFileName, string strText)
        {
            try
            {
                Directory.CreateDirectory(strDir);
                File.WriteAllText(Path.Combine(strDir, strFileName), strText);
                return true;
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return false;
            }
        }

        public static string SerializeToXml(object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeserializeToObject<T>(string strXml)
        {
            using (StringReader reader = new StringReader(strXml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
