/*
 * Small file helpers: the program folder, reading and saving text files, and XML serialization
 * that settings objects are stored and loaded through.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CnasSynchronousCommon
{
    public static class FileHelper
    {
        /// <summary>The program's base folder, ending in a separator.</summary>
        public static string getBasePath()
        {
            string strPath = AppDomain.CurrentDomain.BaseDirectory;
            // A separator is appended only when missing, so callers can add a file name directly,
            // for example "/app" becomes "/app/".
            return strPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? strPath : strPath + Path.DirectorySeparatorChar;
        }

        /// <summary>The file's text, or "" when it is missing.</summary>
        public static string GetLocalFile(string strDir, string strFileName)
        {
            string strPath = Path.Combine(strDir, strFileName);
            // Only a missing file gives ""; other read errors, such as a denied path, still throw.
            return File.Exists(strPath) ? File.ReadAllText(strPath) : "";
        }

        public static bool SaveLocalFile(string strDir, string strFileName, string strText)
        {
            try
            {
                // The folder is created first, so saving into a new folder works. Any failure is
                // logged and reported as false.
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
                // The serializer is built from the runtime type, so a derived object is written
                // with its own members; a null obj throws.
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>Whitespace is kept, so a value such as a tab separator reads back as it was saved.</summary>
        public static T DeserializeToObject<T>(string strXml)
        {
            using (XmlTextReader reader = new XmlTextReader(new StringReader(strXml)) { WhitespaceHandling = WhitespaceHandling.All })
            {
                // XML whose root or shape doesn't fit T throws here, and callers must handle it.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
