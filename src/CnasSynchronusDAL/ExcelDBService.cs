using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace CnasSynchronusDAL
{
    public class ExcelDBService : IExcelService
    {
        public Dictionary<string, DataTable> GetInstrumentData(ExcelOpenParams openParams) { throw new NotImplementedException(); }
        public DataTable GetInstrumentDataByDate(ExcelOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
        public DataTable GetDataByTableName(ExcelOpenParams openParams, ConditionParams condition) { throw new NotImplementedException(); }
    }
}
