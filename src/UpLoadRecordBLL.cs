/*
 * Saves an upload record by passing it to a newly created UpLoadRecordDAL and returns the integer
 * that InsertUpLoadRecord reports.
 */
using CnasLocalIDAL;
using CnasSynchronousCommon;
using CnasSynchrousModel;
using SyncLocalDAL;

namespace ZenveRex
{
    public class UpLoadRecordBLL
    {
        public IUpLoadRecord irecord
        {
            get
            {
                return new UpLoadRecordDAL();
            }
        }

        public int AddRecordToDatabase(UpLoadRecord record)
        {
            return irecord.InsertUpLoadRecord(record);
        }
    }
}
