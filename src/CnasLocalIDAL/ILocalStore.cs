/*
 * Declares the local-store contracts: reading every instrument setting, adding an upload record,
 * and listing, filtering, adding, updating and deleting laboratory tests.
 */
using CnasSynchrousModel;
using System.Collections.Generic;

namespace CnasLocalIDAL
{
    public interface IInstrument
    {
        List<SyncInstrumentItemInfo> GetAllInstruments();
    }

    public interface IUpLoadRecord
    {
        int InsertUpLoadRecord(UpLoadRecord record);
    }

    public interface ILaboratoryTest
    {
        List<LaboratoryTest> GetAllLaboratoryTests();
        /// <summary>Keys TestType, StartDate and EndDate, each used when present.</summary>
        List<LaboratoryTest> GetLaboratoryTestsByTypeAndDate(Dictionary<string, string> dict);
        List<LaboratoryTest> GetLaboratoryTestsByNoUpLoad();
        int InsertLaboratory(LaboratoryTest laboratory);
        int UpdateLaboratory(LaboratoryTest laboratory);
        int DeleteLaboratory(LaboratoryTest laboratory);
    }
}
