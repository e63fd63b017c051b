using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace CnasSynchronusDAL
{
    public class SqliteDBService : ISqliteService
    {
        public Dictionary<string, DataTable> GetInstrumentData(SqliteOpenParams openParams) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataByDate(SqliteOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataStruct(SqliteOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
    }
}
