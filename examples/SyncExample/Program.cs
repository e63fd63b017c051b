/*
 * Runs one pass of the sync from the command line. It reads source rows by the given date column,
 * then reads the target table's empty structure. It maps each source column that has a column of
 * the same name in the target, builds target rows from the source, checks them, and inserts them.
 * The steps must run in this order, because the mappings depend on the target structure and the
 * build fills that same table by ref.
 */
using CnasSynchrousModel;
using System;
using System.Data;
using System.IO;
using ZenveRex;

namespace SyncExample
{
    /// <summary>
    /// Copies the rows of one text or SQLite file into a MySQL (CNAS) table once, through the
    /// library's real chain: source, target structure, row building, check, insert, upload record.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Nine positional arguments are required and a tenth, the instrument column, is
            // optional. The exit code is 2 for wrong usage, 1 for a failed step and 0 for success.
            if (args.Length < 9)
            {
                Console.Error.WriteLine("usage: SyncExample.exe <source file (.txt or .db), Windows form> <table> <date column> "
                    + "<MySQL host> <port> <database> <user> <password> <target table> [instrument column, default Instrument]");
                return 2;
            }
            string strSourcePath = args[0], strTable = args[1], strDateColumn = args[2], strTargetTable = args[8];
            DataBaseInfo target = new DataBaseInfo { DBHost = args[3], DBPort = args[4], DBName = args[5], DBUser = args[6], DBPwd = args[7] };
            SyncInstrumentItemInfo item = new SyncInstrumentItemInfo
            {
                GUID = Guid.NewGuid().ToString("N"), Code = "EXAMPLE", SyncTargetDBInfo = target,
                DrasalixInstrumentColumn = args.Length > 9 ? args[9] : "Instrument"
            };

            // Only a .db extension selects SQLite, and ToLower makes the check case-insensitive,
            // so "data.DB" is SQLite. Any other extension, or none, such as "data.csv", is read as
            // text.
            InstrumentDataSourceInfo source = new InstrumentDataSourceInfo
            {
                InstrumentDataSourceType = Path.GetExtension(strSourcePath).ToLower() == ".db" ? DataSourceType.SQLite : DataSourceType.TXT,
                Path = strSourcePath
            };
            // The source is asked for rows of the named table by the given date column, starting
            // from 1900-01-01.
            DataTable dtSource = InstrumentDataFact.CreateInstrumentDataSource(source, strTable, strDateColumn, "1900-01-01").GetInstrumentDataByDate();
            Console.WriteLine("read: " + dtSource.Rows.Count);

            ICnasDataOperation operation = CnasDataOperationFact.CnasDataOperation();
            // Mappings are made only for source columns this structure contains, so a target with
            // no columns leads to the no-mapping error below.
            DataTable dtTarget = operation.GetCNASTablesStruct(strTargetTable, target);
            foreach (DataColumn column in dtSource.Columns)
            {
                // Each mapping uses the source column name as both source and target field. The
                // date flag ignores case, so a column "SampleDate" matches the argument
                // "sampledate".
                if (dtTarget.Columns.Contains(column.ColumnName))
                    item.LstSyncPramas.Add(new SyncParamasInfo
                    {
                        SourceTable = strTable, SourceField = column.ColumnName, TargetTable = strTargetTable, TargetField = column.ColumnName,
                        IfDateField = column.ColumnName.Equals(strDateColumn, StringComparison.OrdinalIgnoreCase)
                    });
            }
            if (item.LstSyncPramas.Count == 0)
            {
                Console.Error.WriteLine("error: no source column has a target column of the same name");
                return 1;
            }

            DrasalixInsertOperation insertOperation = new DrasalixInsertOperation { syncInstrumentItem = item };
            // CreateInputData fills dtTarget and returns error text. The format check runs only
            // when that text is empty, and it can set its own error in the same variable.
            string strError = insertOperation.CreateInputData(dtSource, ref dtTarget);
            if (strError == "")
                insertOperation.CheckInsertDataFormat(dtTarget, ref strError);
            if (strError != "")
            {
                Console.Error.WriteLine("error: " + strError);
                return 1;
            }
            Console.WriteLine("built: " + dtTarget.Rows.Count);

            int iInserted = operation.InsertDataToCNASTable(dtTarget, target, item.LstSyncPramas, item.DrasalixInstrumentColumn, item.lstFixedValue);
            Console.WriteLine("inserted: " + iInserted);
            // An upload record is written after every insert attempt that gets this far, even when
            // the inserted count is 0.
            new UpLoadRecordBLL().AddRecordToDatabase(new UpLoadRecord
            {
                InstrumentCode = item.Code, TableName = strTargetTable, UpLoadCount = iInserted, UpLoadTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
            return 0;
        }
    }
}
