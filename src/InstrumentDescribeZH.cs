/*
 * Builds a lookup from field name to description for one instrument type by reading a table from
 * that instrument's Excel workbook in the Document folder. The constructor only stores the
 * instrument type and the table name. DictField stays null until GetFieldDescribe runs. That
 * method chooses the workbook by instrument type, reads Excel options from ExcelFormatConfig.xml,
 * and fills the dictionary.
 */
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace ZenveRex
{
    public class InstrumentDescribeZH
    {
        public InstrumentDescribeZH(InstrumentType instrumentType, string TableName)
        {
            this.instrumentType = instrumentType;
            this.TableName = TableName;
        }

        public InstrumentType instrumentType { set; get; }
        public string TableName { set; get; }

        public Dictionary<string, string> DictField { set; get; }

        /// <summary>
        /// Returns a new ExcelDBService on every access, so no service instance is shared between
        /// calls.
        /// </summary>
        public IExcelService excelDataBaseService
        {
            get
            {
                return new ExcelDBService();

            }
        }

        public void GetFieldDescribe()
        {
            // Replaced on every call, so an unlisted instrument type or an empty table leaves
            // DictField empty rather than holding earlier entries.
            DictField = new Dictionary<string, string>();
            string fileName = "";
            switch (instrumentType)
            {
                case InstrumentType.AshMeltingPoint:
                    {
                        fileName = "AshMeltingPoint.xls";
                        break;
                    }

                case InstrumentType.ElementAnal:
                    {
                        fileName = "ElementalAnalyzer.xls";
                        break;
                    }
                case InstrumentType.ProximateAnalysis:
                    {
                        fileName = "IndustrialAnalyzer.xls";
                        break;
                    }
                case InstrumentType.DirectSulfur:
                    {
                        fileName = "InfraredSulfurMeter.xls";
                        break;
                    }
                case InstrumentType.Moisture:
                    {
                        fileName = "MoistureMeter.xls";
                        break;
                    }
                case InstrumentType.Sulfur:
                    {
                        fileName = "SulphurMeter.xls";
                        break;
                    }
                case InstrumentType.Calorimeter:
                    {
                        fileName = "CalorimetricApparatus.xls";
                        break;
                    }
            }

            // Instrument types not listed in the switch leave fileName empty and return before any
            // configuration or workbook is read.
            if (fileName == "")
                return;

            // Requires ExcelFormatConfig.xml in DataConfig. If it is missing or does not parse,
            // the getter returns null and reading ExcelFileVersion below throws out of this
            // method.
            ExcelFormatConfig excelFormatConfig = FileOperation.GetFormatConfigData<ExcelFormatConfig>("ExcelFormatConfig.xml");
            string strPath = FileHelper.getBasePath() + @"Document\" + fileName;
            DataTable dataTable = excelDataBaseService.GetDataByTableName(new ExcelOpenParams
            {
                StrPath = strPath,
                ExcelFileVersion = excelFormatConfig.ExcelFileVersion,
                autoSql = excelFormatConfig.AutoSql
            }, new ConditionParams { TableName = TableName });
            if (dataTable == null || dataTable.Rows.Count == 0)
                return;
            // Column 0 holds the field name and column 3 its description. Keys are upper-cased, so
            // lookups must upper-case too. When names repeat, only the first description is kept;
            // for example, rows "ad" and "AD" both map to key "AD" with the first row's
            // description.
            foreach (DataRow ro in dataTable.Rows)
            {
                string field = ro[0].ToString();
                string describe = ro[3].ToString();
                if (!DictField.ContainsKey(field.ToUpper()))
                    DictField.Add(field.ToUpper(), describe);
            }


        }
    }
}
