/*
 * Returns all locally stored synchronized instruments by creating a new InstrumentInfoDAL on each
 * access and calling its GetAllInstruments.
 */
using CnasLocalIDAL;
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System.Collections.Generic;
using SyncLocalDAL;

namespace ZenveRex
{
    public class InstrumentInfoBLL
    {
        public IInstrument iinstrument
        {
            get
            {
                return new InstrumentInfoDAL();
            }
        }

        /// <summary>
        /// 获取本地同步设备信息
        /// </summary>
        /// <returns></returns>
        public List<SyncInstrumentItemInfo> GetSyncInstrumentItemInfos()
        {
            return iinstrument.GetAllInstruments();
        }
    }
}
