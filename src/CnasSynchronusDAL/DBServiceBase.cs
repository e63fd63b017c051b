using CnasSynchronousCommon;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace CnasSynchronusDAL
{
    /// <summary>
    /// ADO.NET work shared by the data services: a connection per call, values as parameters.
    /// </summary>
    public abstract class DBHelperBase
    {
        protected virtual string ParamMarker { get { return "@"; } }

        /// <summary>How the SQL names a parameter.</summary>
        protected virtual string Placeholder(string strName)
        {
            return ParamMarker + strName;
        }

        /// <summary>A connection string from key/value pairs; empty values are left out.</summary>
        protected static string BuildConnectionString(params string[] keyValues)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(keyValues[i + 1]))
                    builder[keyValues[i]] = keyValues[i + 1];
            }
            return builder.ConnectionString;
        }

        /// <summary>Opens a connection, runs the work and closes it; on any error logs it and gives the fallback.</summary>
        protected T Run<T>(Func<DbConnection> connect, Func<DbConnection, T> work, T fallback)
        {
            try
            {
                return RunOrThrow(connect, work);
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
                return fallback;
            }
        }

        protected static T RunOrThrow<T>(Func<DbConnection> connect, Func<DbConnection, T> work)
        {
            using (DbConnection connection = connect())
            {
                connection.Open();
                return work(connection);
            }
        }

        /// <summary>A command with the given name/value pairs bound as parameters.</summary>
        protected DbCommand CreateCommand(DbConnection connection, DbTransaction transaction, string strSql, params object[] nameValues)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = strSql;
            command.Transaction = transaction;
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                // A value may come as a parameter of its own, typed by the service.
                DbParameter parameter = nameValues[i + 1] as DbParameter;
                if (parameter == null)
                {
                    parameter = command.CreateParameter();
                    parameter.Value = nameValues[i + 1] ?? DBNull.Value;
                }
                parameter.ParameterName = ParamMarker + nameValues[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>The type of a result column; the reader's by default.</summary>
        protected virtual Type FieldType(DbDataReader reader, int i)
        {
            return reader.GetFieldType(i);
        }

        protected virtual object FieldValue(DbDataReader reader, int i)
        {
            return reader.GetValue(i);
        }

        protected DataTable Query(DbConnection connection, string strSql, params object[] nameValues)
        {
            using (DbCommand command = CreateCommand(connection, null, strSql, nameValues))
            using (DbDataReader reader = command.ExecuteReader())
            {
                // Columns get the reader's names and types but no constraints, so a caller can
                // fill rows that the database would still refuse.
                DataTable dt = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                    dt.Columns.Add(reader.GetName(i), FieldType(reader, i));
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    for (int i = 0; i < values.Length; i++)
                        values[i] = FieldValue(reader, i);
                    dt.Rows.Add(values);
                }
                return dt;
            }
        }

        protected object Scalar(DbConnection connection, DbTransaction transaction, string strSql, params object[] nameValues)
        {
            using (DbCommand command = CreateCommand(connection, transaction, strSql, nameValues))
                return command.ExecuteScalar();
        }
    }

    /// <summary>
    /// A source read with ADO.NET: every table, the rows after a date, a table's structure.
    /// </summary>
    public abstract class SourceDBServiceBase<TParams> : DBHelperBase
    {
        protected abstract DbConnection CreateConnection(TParams openParams);

        /// <summary>Lists the database's tables in one column TableName.</summary>
        protected abstract string TablesSql { get; }

        /// <summary>SQL that replaces the by-date query when set; its date is bound to DateValue.</summary>
        protected abstract string AutoSql(TParams openParams);

        /// <summary>A date value is bound as a date when it parses as one; a service may give a DbParameter.</summary>
        protected virtual object DateParameter(TParams openParams, string strDate)
        {
            DateTime dateTime;
            return DateTime.TryParse(strDate, out dateTime) ? (object)dateTime : strDate;
        }

        public Dictionary<string, DataTable> GetInstrumentData(TParams openParams)
        {
            return Run(() => CreateConnection(openParams), connection =>
            {
                Dictionary<string, DataTable> dic = new Dictionary<string, DataTable>();
                foreach (DataRow dr in Query(connection, TablesSql).Rows)
                {
                    string strTable = dr[0].ToString();
                    DataTable dt = Query(connection, "SELECT * FROM " + strTable);
                    dt.TableName = strTable;
                    dic[strTable] = dt;
                }
                return dic;
            }, new Dictionary<string, DataTable>());
        }

        /// <summary>AutoSql, when set, runs as given with the date bound to its parameter DateValue.</summary>
        public DataTable GetInstrumentDataByDate(TParams openParams, ConditionParams condition)
        {
            object date = DateParameter(openParams, condition.DateValue);
            return Run(() => CreateConnection(openParams), connection => string.IsNullOrWhiteSpace(AutoSql(openParams))
                ? Query(connection, "SELECT * FROM " + condition.TableName + " WHERE " + condition.DateColumn + " > " + Placeholder("p0"), "p0", date)
                : Query(connection, AutoSql(openParams), "DateValue", date), new DataTable());
        }

        public DataTable GetInstrumentDataStruct(TParams openParams, ConditionParams condition)
        {
            return Run(() => CreateConnection(openParams), connection => Query(connection, "SELECT * FROM " + condition.TableName + " WHERE 1=0"), new DataTable());
        }
    }

    /// <summary>
    /// The database services: each gives its connection, parameter marker and dictionary queries.
    /// </summary>
    public abstract class DBServiceBase<TParams> : SourceDBServiceBase<TParams> where TParams : ServerOpenParams
    {
        protected abstract DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort);

        /// <summary>One row per column of the table bound to p0, with the names CnasDataCheck reads.</summary>
        protected abstract string ColumnsSql { get; }

        protected override string AutoSql(TParams openParams)
        {
            return openParams.autoSql;
        }

        protected override DbConnection CreateConnection(TParams openParams)
        {
            return CreateConnection(openParams.StrHost, openParams.StrServer, openParams.StrUser, openParams.StrPwd, openParams.StrPort);
        }

        protected DbConnection CreateConnection(DataBaseInfo dataBase)
        {
            return CreateConnection(dataBase.DBHost, dataBase.DBName, dataBase.DBUser, dataBase.DBPwd, dataBase.DBPort);
        }

        public bool TestConnect(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            return Run(() => CreateConnection(strHost, strServer, strUser, strPwd, strPort), connection => true, false);
        }

        public DataTable GetAllCNASTablesName(DataBaseInfo dataBase)
        {
            return Run(() => CreateConnection(dataBase), connection => Query(connection, TablesSql), new DataTable());
        }

        public DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase)
        {
            return Run(() => CreateConnection(dataBase), connection => Query(connection, "SELECT * FROM " + strTableName + " WHERE 1=0"), new DataTable());
        }

        public DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase)
        {
            return Run(() => CreateConnection(dataBase), connection => Query(connection, ColumnsSql, "p0", strTableName), new DataTable());
        }

        /// <summary>The newest date of the rows whose instrument column starts with the value; "" when none.</summary>
        public string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue)
        {
            return Run(() => CreateConnection(dataBase), connection =>
            {
                object value = Scalar(connection, null, "SELECT MAX(" + strDateColumn + ") FROM " + strTableName + " WHERE " + strInstrumentColumn + " LIKE " + Placeholder("p0"), "p0", strInstrumentValue + "%");
                if (value == null || value is DBNull) return "";
                return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : value.ToString();
            }, "");
        }

        public DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            return Run(() => CreateConnection(dataBase), connection => Query(connection,
                "SELECT * FROM SyncUser WHERE LoginName = " + Placeholder("p0") + " AND LoginPwd = " + Placeholder("p1"), "p0", strUserName, "p1", strPwd), new DataTable());
        }

        public bool CheckMacMessage(DataBaseInfo dataBase, string strMac)
        {
            return Run(() => CreateConnection(dataBase), connection =>
                Convert.ToInt64(Scalar(connection, null, "SELECT COUNT(*) FROM SyncMac WHERE MacMessage = " + Placeholder("p0"), "p0", strMac)) > 0, false);
        }

        /// <summary>
        /// Writes dt into the first mapping's target table: the mapped columns (case-insensitively
        /// distinct), the fixed-value columns of that table, then the instrument column.
        /// </summary>
        public int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn, List<CnasConditionMapValue> lstFixedValue)
        {
            if (dt.Rows.Count <= 0 || syncParamasInfos.Count <= 0) return 0;
            string strTable = syncParamasInfos[0].TargetTable;
            List<string> lstColumns = syncParamasInfos.Select(s => s.TargetField)
                .Concat((lstFixedValue ?? new List<CnasConditionMapValue>()).Where(f => f.TableName == strTable).Select(f => f.ColumnName))
                .Concat(string.IsNullOrWhiteSpace(strInstrumentColumn) ? new string[0] : new[] { strInstrumentColumn })
                .Select(s => s.ToLower()).Distinct().ToList();
            List<string> lstKeys = syncParamasInfos.Where(s => s.IfPrimaryKey).Select(s => s.TargetField).Distinct().ToList();
            return WriteRows(dataBase, strTable, lstColumns, lstKeys, dt);
        }

        /// <summary>
        /// In one transaction, updates the rows whose key columns match a row of dt and inserts the
        /// others; gives the count of rows written, 0 on any error.
        /// </summary>
        public int WriteRows(DataBaseInfo dataBase, string strTable, List<string> lstColumns, List<string> lstKeys, DataTable dt)
        {
            return Run(() => CreateConnection(dataBase), connection => WriteRows(connection, strTable, lstColumns, lstKeys, dt), 0);
        }

        private int WriteRows(DbConnection connection, string strTable, List<string> lstColumns, List<string> lstKeys, DataTable dt)
        {
            int iCount = 0;
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Func<string, object> value = c => dt.Columns.Contains(c) ? dr[c] : DBNull.Value;
                    List<object> keyValues = new List<object>();
                    for (int i = 0; i < lstKeys.Count; i++)
                        keyValues.AddRange(new[] { "k" + i, value(lstKeys[i]) });
                    string strWhere = string.Join(" AND ", lstKeys.Select((k, i) => k + " = " + Placeholder("k" + i)));
                    bool ifExists = lstKeys.Count > 0 && Convert.ToInt64(Scalar(connection, transaction,
                        "SELECT COUNT(*) FROM " + strTable + " WHERE " + strWhere, keyValues.ToArray())) > 0;
                    List<object> nameValues = new List<object>(keyValues);
                    for (int i = 0; i < lstColumns.Count; i++)
                        nameValues.AddRange(new[] { "c" + i, value(lstColumns[i]) });
                    string strSql = ifExists
                        ? "UPDATE " + strTable + " SET " + string.Join(", ", lstColumns.Select((c, i) => c + " = " + Placeholder("c" + i))) + " WHERE " + strWhere
                        : "INSERT INTO " + strTable + " (" + string.Join(", ", lstColumns) + ") VALUES (" + string.Join(", ", lstColumns.Select((c, i) => Placeholder("c" + i))) + ")";
                    using (DbCommand command = CreateCommand(connection, transaction, strSql, nameValues.ToArray()))
                        iCount += command.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            return iCount;
        }

        /// <summary>Runs the given SQL; errors reach the caller.</summary>
        public DataTable GetTableData(DataBaseInfo dataBase, string strSql)
        {
            return RunOrThrow(() => CreateConnection(dataBase), connection => Query(connection, strSql));
        }

        /// <summary>Runs the given SQL; true when it wrote a row. Errors reach the caller.</summary>
        public bool InsertTableData(DataBaseInfo dataBase, string strSql)
        {
            return RunOrThrow(() => CreateConnection(dataBase), connection =>
            {
                using (DbCommand command = CreateCommand(connection, null, strSql))
                    return command.ExecuteNonQuery() > 0;
            });
        }
    }
}
