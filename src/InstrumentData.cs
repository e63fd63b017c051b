/*
 * Abstract read interface that each data source reader implements; InstrumentDataFact returns
 * readers typed as this base class.
 */
using System.Collections.Generic;
using System.Data;
using CnasSynchrousModel;

namespace ZenveRex
{
    /// <summary>
    /// 数据类，用于数据对象
    /// </summary>
    public abstract class InstrumentData
    {
        /// <summary>
        /// 抽象方法，用于返回数据
        /// </summary>
        public abstract Dictionary<string,DataTable> GetInstrumentData();
        public abstract DataTable GetInstrumentDataStruct();

        public abstract DataTable GetInstrumentDataByDate();

        public abstract DataTable GetInstrumentDataStruct(string Tablename);
    }
}
