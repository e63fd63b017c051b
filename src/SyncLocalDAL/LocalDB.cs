/*
 * Wraps the SQLite file in the Data folder under the base path. Each Query or Execute opens its
 * own connection, runs the create script, binds the parameters, runs the statement and then
 * disposes everything, so no connection or other state is kept between calls.
 */
using CnasSynchronousCommon;
using Mono.Data.Sqlite;
using System.Data;
using System.IO;

namespace SyncLocalDAL
{
    /// <summary>The local SQLite store Data\SyncLocal.db; its tables are created when missing.</summary>
    internal static class LocalDB
    {
        /// <summary>
        /// IfUpLoad defaults to 0, so a test inserted without it counts as not uploaded.
        /// UpLoadRecord.ID is assigned by SQLite and is left out of inserts.
        /// </summary>
        private const string CreateSql =
            "CREATE TABLE IF NOT EXISTS SyncInstrument (GUID TEXT PRIMARY KEY, Code TEXT, InstruType INTEGER);" +
            "CREATE TABLE IF NOT EXISTS UpLoadRecord (ID INTEGER PRIMARY KEY AUTOINCREMENT, InstrumentCode TEXT, TableName TEXT, UpLoadCount INTEGER, UpLoadTime TEXT, Message TEXT);" +
            "CREATE TABLE IF NOT EXISTS LaboratoryTest (ID TEXT PRIMARY KEY NOT NULL, SampleNo TEXT, TestType TEXT, TestValue TEXT, TestDate TEXT, IfUpLoad INTEGER NOT NULL DEFAULT 0);";

        private static SqliteConnection Open()
        {
            string strDir = Path.Combine(FileHelper.getBasePath(), "Data");
            // CreateDirectory does nothing when the folder already exists, and the database file
            // is created on first use.
            Directory.CreateDirectory(strDir);
            SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(strDir, "SyncLocal.db"));
            connection.Open();
            using (SqliteCommand command = new SqliteCommand(CreateSql, connection))
                command.ExecuteNonQuery();
            return connection;
        }

        private static SqliteCommand Command(SqliteConnection connection, string strSql, object[] nameValues)
        {
            SqliteCommand command = new SqliteCommand(strSql, connection);
            // Reads the arguments as name, value pairs and prefixes each name with @. With an odd
            // count the last name has no value and is skipped; for example, five items bind two
            // parameters.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                command.Parameters.AddWithValue("@" + nameValues[i], nameValues[i + 1]);
            return command;
        }

        public static DataTable Query(string strSql, params object[] nameValues)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, strSql, nameValues))
            using (IDataReader reader = command.ExecuteReader())
            {
                // The rows are copied into the DataTable before the reader and the connection are
                // disposed, so the result stays usable after return.
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>Gives the count of rows written.</summary>
        public static int Execute(string strSql, params object[] nameValues)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, strSql, nameValues))
                return command.ExecuteNonQuery();
        }
    }
}
