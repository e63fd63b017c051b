/*
 * Validates a DataTable of rows ready for insertion against the column types and sizes of a target
 * table. CheckData looks up the column metadata through CnasDataOperationFact, then checks each
 * value in varchar and decimal columns and records every value that fails in LstIllegalMsg.
 * DtReadyInsert, TargetDataBase and StrTableName must be set before CheckData is called.
 */
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZenveRex
{
    public class CnasDataCheck
    {
        public DataTable DtReadyInsert { get; set; }

        public DataBaseInfo TargetDataBase { get; set; }

        public string StrTableName { get; set; }

        public List<IllegalCnasData> LstIllegalMsg { get; set; }


        public void CheckData()
        {
            DataTable dataTableColumnInfo = CnasDataOperationFact.CnasDataOperation().GetCNASTableTypeLenth(this.StrTableName, this.TargetDataBase);
            // The list is replaced on each call, so it holds only the results of the latest check,
            // and it stays empty when no metadata rows come back.
            LstIllegalMsg = new List<IllegalCnasData>();
            if (dataTableColumnInfo != null && dataTableColumnInfo.Rows.Count > 0)
                foreach (DataColumn dataColumn in DtReadyInsert.Columns)
                {
                    string strColumnName = dataColumn.ColumnName;
                    bool ifNullable = true;
                    // A column is checked only when exactly one metadata row carries its name;
                    // columns missing from the target table are skipped.
                    DataRow[] lstDataRow = dataTableColumnInfo.Select("ColumnName='" + strColumnName + "'");
                    if (lstDataRow.Length == 1)
                    {
                        string strDataType = lstDataRow[0]["DataType"].ToString();
                        // Only varchar and decimal values are checked; bigint and every other type
                        // pass without checks.
                        switch (strDataType.ToLower())
                        {
                            case "varchar":
                                int MaxLenth = Convert.ToInt32(lstDataRow[0]["CharMaxLenth"]);
                                int MaxByteLenth = Convert.ToInt32(lstDataRow[0]["CharOcterLenth"]);
                                ifNullable = lstDataRow[0]["IsNullable"].ToString().ToLower() == "yes";
                                foreach (DataRow drSync in DtReadyInsert.Rows)
                                {
                                    // Values come through ToString, so a DBNull cell becomes an
                                    // empty string and is judged by the nullable rule.
                                    if (!CheckVarcharData(drSync[strColumnName].ToString(), ifNullable, MaxLenth, MaxByteLenth))
                                        LstIllegalMsg.Add(new IllegalCnasData
                                        {
                                            ColumnName = strColumnName,
                                            ColumnValue = drSync[strColumnName].ToString(),
                                        });
                                }
                                break;
                            case "bigint":
                                break;
                            case "decimal":
                                ifNullable = lstDataRow[0]["IsNullable"].ToString().ToLower() == "yes";
                                int NumericPrecision = Convert.ToInt32(lstDataRow[0]["NumericPrecision"]);
                                int NumericScale = Convert.ToInt32(lstDataRow[0]["NumericScale"]);
                                foreach (DataRow drSync in DtReadyInsert.Rows)
                                {
                                    if (!CheckDecimalData(drSync[strColumnName].ToString(), ifNullable, NumericPrecision, NumericScale))
                                        LstIllegalMsg.Add(new IllegalCnasData
                                        {
                                            ColumnName = strColumnName,
                                            ColumnValue = drSync[strColumnName].ToString(),
                                        });
                                }
                                break;
                        }
                    }
                }
        }

        /// <summary>
        /// Length is measured in characters against the column's character limit MaxLenth.
        /// </summary>
        private bool CheckVarcharData(string strValue, bool IfNullable, int MaxLenth, int MaxByteLenth)
        {
            // An empty or null value is valid only when the column is nullable; any other value
            // fails once it is longer than MaxLenth, so 11 characters fail against a limit of 10.
            if (strValue == null || strValue == "")
            {
                if (!IfNullable)
                    return false;
                else return true;
            }
            else if (strValue.Length > MaxLenth)
                return false;
            else return true;
        }

        private bool CheckDecimalData(string strValue, bool IfNullable, int NumericPrecision, int NumericScale)
        {
            if (strValue == null || strValue == "")
            {
                if (!IfNullable)
                    return false;
                else return true;
            }
            else
            {
                double dbValue = 0.0;
                // A value that does not parse as a double fails.
                if (!double.TryParse(strValue, out dbValue))
                    return false;
                else
                {
                    // The integer part must fit in precision minus scale digits and the fraction in
                    // scale digits. For example, decimal(5,2) allows up to 3 integer digits and 2
                    // decimals. A minus sign counts toward the digit length.
                    long llZheng = (long)dbValue;
                    // Trailing zeros in the fraction are not counted: for decimal(5,2), 123.450
                    // has integer part 123 (3 digits) and fraction 45 (2 digits) and passes, while
                    // 1234.5 fails with 4 integer digits.
                    int inFraction = strValue.Contains(".") ? strValue.Trim().Split('.')[1].TrimEnd('0').Length : 0;
                    if (llZheng.ToString().Length > (NumericPrecision - NumericScale) || inFraction > NumericScale)
                        return false;
                    else return true;
                }
            }
        }
    }

    /// <summary>
    /// One failing value, stored as the column name and the value's string form.
    /// </summary>
    public class IllegalCnasData
    {
        public string ColumnName { get; set; }

        public object ColumnValue { get; set; }
    }
}
