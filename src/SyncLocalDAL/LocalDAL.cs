using CnasLocalIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;

namespace SyncLocalDAL
{
    public class InstrumentInfoDAL : IInstrument
    {
        public List<SyncInstrumentItemInfo> GetAllInstruments() { throw new NotImplementedException(); }
    }
    public class UpLoadRecordDAL : IUpLoadRecord
    {
        public int InsertUpLoadRecord(UpLoadRecord record) { throw new NotImplementedException(); }
    }
    public class LaboratoryTestDAL : ILaboratoryTest
    {
        public List<LaboratoryTest> GetAllLaboratoryTests() { throw new NotImplementedException(); }
        public List<LaboratoryTest> GetLaboratoryTestsByTypeAndDate(Dictionary<string, string> dict) { throw new NotImplementedException(); }
        public List<LaboratoryTest> GetLaboratoryTestsByNoUpLoad() { throw new NotImplementedException(); }
        public int InsertLaboratory(LaboratoryTest laboratory) { throw new NotImplementedException(); }
        public int UpdateLaboratory(LaboratoryTest laboratory) { throw new NotImplementedException(); }
        public int DeleteLaboratory(LaboratoryTest laboratory) { throw new NotImplementedException(); }
    }
}
