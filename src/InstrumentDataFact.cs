/*
 * Chooses the InstrumentData subclass for a data source from its InstrumentDataSourceType. The
 * extra arguments are passed through unchanged, so callers read any source through the base class.
 */
using CnasSynchrousModel;

namespace ZenveRex
{
    public class InstrumentDataFact
    {
        /// <summary>
        /// 数据工厂方法
        /// </summary>
        public static InstrumentData CreateInstrumentDataSource(InstrumentDataSourceInfo dataSourceInfo, params object[] obj)
        {
            // The default case ensures this never stays null.
            InstrumentData instrumentData = null;
            switch (dataSourceInfo.InstrumentDataSourceType)
            {
                case DataSourceType.Access:
                    instrumentData = new AccessInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.SQLite:
                    instrumentData = new SQLiteInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.SqlServer:
                    instrumentData = new SQLServerInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.MySQLServer:
                    instrumentData = new MySQLServerInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.Oracle:
                    instrumentData = new OracleInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.FoxPro:
                    instrumentData = new FoxProInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.TXT:
                    instrumentData = new TXTInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.PostgreSQL:
                    instrumentData = new PostgreSQLServerInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.Kingbase:
                    instrumentData = new KingbaseServerInstrumentData(dataSourceInfo, obj);
                    break;
                case DataSourceType.Dm:
                    instrumentData = new DmServerInstrumentData(dataSourceInfo, obj);
                    break;
                // Any type without its own case falls back to the Excel reader, so an unrecognised
                // source type is read as Excel files.
                default:
                    instrumentData = new ExcelInstrumentData(dataSourceInfo, obj);
                    break;
            }
            return instrumentData;

        }
    }
}
