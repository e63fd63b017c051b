using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace CnasSynchronusDAL
{
    public class TXTService : ITXTService
    {
        public Dictionary<string, DataTable> GetInstrumentData(TXTOpenParams openParams) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataByDate(TXTOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
    }
}
