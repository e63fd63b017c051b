using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace CnasSynchronusDAL
{
    public class AccessDBService : IAccessService
    {
        public Dictionary<string, DataTable> GetInstrumentData(AccessOpenParams openParams) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataByDate(AccessOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataStruct(AccessOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
    }
}
