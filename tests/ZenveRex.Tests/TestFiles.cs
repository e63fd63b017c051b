using CnasSynchronousCommon;
using System;
using System.IO;

namespace ZenveRex.Tests
{
    /// <summary>A temp folder of the test's own, paths in Windows form, and format settings put back after use.</summary>
    public sealed class TestFiles : IDisposable
    {
        private readonly string strConfigFile;
        private readonly string strShippedConfig;

        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "zr" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public static string Today { get { return DateTime.Now.ToString("yyyyMMdd"); } }

        public TestFiles(string strFormatConfigFile = null)
        {
            Directory.CreateDirectory(Dir);
            strConfigFile = strFormatConfigFile;
            if (strConfigFile != null)
                strShippedConfig = System.IO.File.ReadAllText(ConfigPath);
            // The stand-in for Windows "net use" comes first on PATH.
            string strStubs = Path.GetFullPath(Path.Combine(FileHelper.getBasePath(), "..", "..", "..", "..", "..", "stubs"));
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(strStubs))
                Environment.SetEnvironmentVariable("PATH", strStubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        private string ConfigPath { get { return Path.Combine(FileHelper.getBasePath(), "DataConfig", strConfigFile); } }

        public string File(string strName)
        {
            return Path.Combine(Dir, strName);
        }

        /// <summary>The path as the program is given it: Windows form, no drive.</summary>
        public static string Windows(string strPath)
        {
            return strPath.Replace('/', '\\');
        }

        public void Dispose()
        {
            if (strConfigFile != null)
                System.IO.File.WriteAllText(ConfigPath, strShippedConfig);
            Directory.Delete(Dir, true);
        }
    }
}
