using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace CnasSynchronusDAL
{
    public class FoxProDBService : IFoxProService
    {
        public Dictionary<string, DataTable> GetInstrumentData(FoxProOpenParams openParams) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataByDate(FoxProOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataStruct(FoxProOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
    }
}
