/*
 * Builds rows for a target DataTable from a source DataTable, following the mapping, filter and
 * conditional rules held in syncInstrumentItem. CreateInputData takes each source row through a
 * fixed pipeline: it filters the row, copies and type-converts the mapped fields, lets conditional
 * rules rewrite the values just copied, and stamps an instrument identifier before adding the row.
 * Every step reads the same syncInstrumentItem, so it must be assigned before any call. Errors
 * come back as a message string rather than as exceptions, and an empty string means success.
 * CheckInsertDataFormat validates a filled table in a separate call.
 */
using CnasLocalIDAL;
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenveRex
{
    /// <summary>
    /// Plain holder for a field's name, CLR type, length and digit count; it carries no logic of
    /// its own.
    /// </summary>
    public class DataFieldAndLenth
    {
        public string FieldName { get; set; }

        public Type FieldType {  get; set; }

        public int FieldLenth { get; set; }

        public int FieldDigits { get; set; }

    }

    /// <summary>
    /// The only state is syncInstrumentItem, and every method below reads it, so it must be set
    /// before CreateInputData or CheckInsertDataFormat is called.
    /// </summary>
    public class DrasalixInsertOperation
    {
        /// <summary>
        /// 同步配置项
        /// </summary>
        public SyncInstrumentItemInfo syncInstrumentItem { get; set; }


        /// <summary>
        /// 创建CNAS插入数据体
        /// </summary>
        /// <param name="dtReadySource">待操作数据源</param>
        /// <param name="dtTarget">待创建的数据集结构</param>
        /// <returns></returns>
        public string CreateInputData(DataTable dtReadySource,ref DataTable dtTarget)
        {
            // Stays empty on success; the first non-empty message stops processing and is returned
            // to the caller.
            string strErrorMsg = "";
            string strDateField = "";
            try
            {
                //获取日期字段
                strDateField = GetDateFieldOperation(ref strErrorMsg);
                // The date column is resolved once, before the loop; if the mapping does not mark
                // exactly one field as a date, the method returns before touching dtTarget.
                if (strErrorMsg != "")
                {
                    return strErrorMsg;
                }
                // Rows are built one at a time and added only after every step succeeds; on a
                // break, rows already added for earlier source rows stay in dtTarget and the
                // failing row is dropped.
                foreach (DataRow dr in dtReadySource.Rows)
                {
                    // The row is created from dtTarget so its cells match the target schema; it is
                    // not attached to the table until Rows.Add below.
                    DataRow newTargetRow = dtTarget.NewRow();
                    AppLog.Info("过滤检测");
                    //过滤检测
                    if (!SourceDataFilterOperation(dr)) continue;
                    AppLog.Info("合法性检测");
                    // 按映射构建数据体 检测数据合法性
                    NormalParamsValueInsertOperation(dtReadySource, dtTarget, dr, newTargetRow, strDateField, ref strErrorMsg);
                    // The mapping step reports per-cell conversion failures through strErrorMsg; a
                    // failure ends the whole loop, not only this row.
                    if (strErrorMsg != "")
                    {
                        break;
                    }

                    // Conditional rules must run after the plain mapping, because most of them
                    // (substring, split, trim, multiply, divide, rounding) read and rewrite the
                    // value just copied into newTargetRow.
                    AppLog.Info("条件映射数据更改");
                    //数据条件类型转换
                    FixConditonParamsInsertOperation(dtReadySource, dtTarget, dr, newTargetRow);

                    // The instrument column is checked inside the loop, so when there are no
                    // source rows or every row is filtered out, no configuration error is raised
                    // and an empty message is returned.
                    AppLog.Info("补充仪器信息数据");
                    //仪器数据处理
                    if (syncInstrumentItem.DrasalixInstrumentColumn == null)
                    {
                        strErrorMsg = "未设置的CNAS仪器信息列，请先配置";
                        break;
                    }

                    // The stamp is the configured GUID, an '@' and a code derived from the machine
                    // code and today's date, so rows built on different days or machines carry
                    // different stamps.
                    if(dtTarget.Columns.Contains(syncInstrumentItem.DrasalixInstrumentColumn))
                        newTargetRow[syncInstrumentItem.DrasalixInstrumentColumn] = syncInstrumentItem.GUID +"@"+GenerateActivationCode(MachieCodeHelper.GetMachineCode());
                    else
                    {
                        strErrorMsg = "设置的CNAS仪器信息列没有在库中找到，请重新配置";
                        break;
                    }


                    dtTarget.Rows.Add(newTargetRow);
                }
                AppLog.Info("构造数据行循环结束");
            }
            catch (Exception ex)
            {
                // Exceptions not handled by the steps themselves, such as syncInstrumentItem or
                // its parameter list being null, end the loop, and their message becomes the
                // result.
                AppLog.Error(ex.Message);
                strErrorMsg=ex.Message;
            }
            return strErrorMsg;
        }

        /// <summary>
        /// Hashes the machine code plus the current local date (yyyyMMdd) with MD5 and formats the
        /// 16 bytes as 32 upper-case hex digits in four hyphen-separated groups of eight, 35
        /// characters shaped like XXXXXXXX-XXXXXXXX-XXXXXXXX-XXXXXXXX.
        /// </summary>
        private string GenerateActivationCode(string machineCode)
        {
            using (MD5 md5 = MD5.Create())
            {
                // 可以先拼接日期，以便激活码有一定的时效性
                string combinedCode = machineCode + DateTime.Now.ToString("yyyyMMdd");
                byte[] inputBytes = Encoding.UTF8.GetBytes(combinedCode);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // 转换为十六进制字符串
                StringBuilder sb = new StringBuilder();
                // A hyphen follows bytes 4, 8 and 12 (i = 3, 7, 11); the last byte (i = 15) is
                // excluded, so the string never ends with a hyphen.
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                    // 插入连字符以提高可读性
                    if ((i + 1) % 4 == 0 && i != hashBytes.Length - 1)
                    {
                        sb.Append("-");
                    }
                }
                return sb.ToString();
            }
        }

        //获取日期字段
        private string GetDateFieldOperation(ref string strErrorMsg)
        {
            string strDateField = "";
            List<SyncParamasInfo> lstDateItems = syncInstrumentItem.LstSyncPramas.Where((s) => (s.IfDateField)).ToList();
            // Exactly one mapping must have IfDateField set; with zero or with several, the error
            // is set and an empty field name is returned.
            if (lstDateItems.Count != 1)
            {
                strErrorMsg = "创建CNAS数据行失败，未找到日期字段。";
            }
            else
            {
                strDateField = lstDateItems[0].TargetField;
            }
            return strDateField;
        }

        //普通字段赋值
        private void NormalParamsValueInsertOperation(DataTable dtReadySource, DataTable dtTarget, DataRow drSource, DataRow drNewTarget, string strDateField, ref string strErrorMsg)
        {
            // Mappings whose source or target column is absent from its table are skipped
            // silently; the first failed conversion stops the loop and wraps the raw error with
            // the source column name and its value.
            foreach (SyncParamasInfo item in syncInstrumentItem.LstSyncPramas)
            {
                string strSourceColumn = item.SourceField;
                string strTargetColumn = item.TargetField;
                if (dtReadySource.Columns.Contains(strSourceColumn) && dtTarget.Columns.Contains(strTargetColumn))
                {
                    strErrorMsg=TestConvertValueToTarget(drNewTarget, drSource, strTargetColumn, strSourceColumn, strDateField);
                    if (strErrorMsg != "")
                    {
                        strErrorMsg = string.Format("发生数据转换错误，请重新配置映射字段或修改字段值。错误信息如下：列【{0}】，值【{1}】,详情【{2}】", strSourceColumn, drSource[strSourceColumn].ToString(), strErrorMsg);
                        break;
                    }
                }
            }
        }

        //条件字段赋值
        public void FixConditonParamsInsertOperation(DataTable dtReadySource, DataTable dtTarget, DataRow drSource, DataRow drNewTarget)
        {
            try
            {
                // Rules are applied in list order to the same target row, so each rule sees the
                // value left by the ones before it; for example, a Splitn rule followed by a
                // DecimalDigits rule on the same column rounds the split-off part. Columns missing
                // from dtTarget are skipped.
                foreach (CnasConditionMapValue item in syncInstrumentItem.lstFixedValue)
                {
                    if (!dtTarget.Columns.Contains(item.ColumnName)) continue;

                    switch (item.Condition)
                    {
                        case MapCondition.FIXVALUE://固定值
                            {
                                // A fixed value overwrites whatever the plain mapping wrote into
                                // this column.
                                drNewTarget[item.ColumnName] = item.Value;
                            }
                            break;

                        case MapCondition.Substr://子结果
                            {
                                ChangeSubConditionValue(item, dtReadySource, drSource, drNewTarget);
                            }
                            break;
                        case MapCondition.IFThen://IF条件转换
                            ChangeIFThenConditionValue(item, dtReadySource, drSource, drNewTarget);
                            break;
                        case MapCondition.ExtSubstr://截取字符串
                            ChangeSubStringConditonValue(item, drNewTarget);
                            break;
                        case MapCondition.Splitn://分割字符串
                            ChangeSplitnValue(item, drNewTarget);
                            break;
                        case MapCondition.StartEnd://去掉前后指定字符
                            ChangeStartEndSubStringConditonValue(item, drNewTarget);
                            break;
                        case MapCondition.MultipliedBy://乘法
                            // Value has the form 'factor,digits': with a cell of 2.5 and Value
                            // '4,1', the cell becomes Math.Round(10.0, 1) = 10. A non-numeric cell
                            // or a Value without a comma leaves the cell unchanged.
                            if (double.TryParse(drNewTarget[item.ColumnName].ToString(), out double dbResultMulti))
                            {
                                string[] multiValues = item.Value.ToString().Split(new char[] { ',' });
                                if (multiValues.Length > 1)
                                {
                                    // A non-numeric factor or digit count throws here, and the
                                    // catch below then skips every remaining rule for this row.
                                    drNewTarget[item.ColumnName] = Math.Round((dbResultMulti * Convert.ToDouble(multiValues[0].ToString())), Convert.ToInt32(multiValues[1]));
                                }
                            }
                            break;
                        case MapCondition.DividedBy://除法
                            // Uses the same 'divisor,digits' form: a cell of 250 with Value '4,2'
                            // becomes 62.5. A divisor of 0 yields infinity or NaN rather than an
                            // exception, because the arithmetic is done in double.
                            if (double.TryParse(drNewTarget[item.ColumnName].ToString(), out double dbResultDivi))
                            {
                                string[] diviValues = item.Value.ToString().Split(new char[] { ',' });
                                if (diviValues.Length > 1)
                                {
                                    drNewTarget[item.ColumnName] = Math.Round((dbResultDivi / Convert.ToDouble(diviValues[0].ToString())), Convert.ToInt32(diviValues[1]));
                                }
                            }
                            break;
                        case MapCondition.DecimalDigits://小数位数
                            // Value is a plain digit count; Math.Round uses its default to-even
                            // rounding for midpoints, and a count outside 0 to 15 throws and is
                            // caught below.
                            if (double.TryParse(drNewTarget[item.ColumnName].ToString(), out double dbResult))
                            {
                                if (int.TryParse(item.Value.ToString(), out int iDigits))
                                    drNewTarget[item.ColumnName] = Math.Round(dbResult, iDigits);
                            }


                            break;
                        case MapCondition.AddSubtract://加减法，格式如："[列1#除*数值]{Subtract}[列2#乘以数值]"
                            ChangeAddSubtractConditonValue(syncInstrumentItem.lstFixedValue, item, dtReadySource, drSource, drNewTarget);

                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // One logged failure abandons the remaining rules for this row, but
                // CreateInputData still adds the row with whatever has been written so far.
                AppLog.Error(ex.Message);
            }
        }

        //去掉头尾字符，格式如：{X|XX,S}
        private void ChangeStartEndSubStringConditonValue(CnasConditionMapValue item, DataRow drNewTarget)
        {
            // Value '{AB|C,S}' splits into 'AB|C' and 'S'; the alternatives are tried in order and
            // only the first matching prefix is removed, so 'ABC12' becomes 'C12'. With 'E' a
            // suffix is removed instead, so '{kg,E}' turns '12kg' into '12'. An alternative cannot
            // contain a comma or a brace, since those are separators.
            try
            {
                if (item.Value == null || item.Value.ToString() == "")
                {
                    return;
                }

                string[] starts = item.Value.ToString().Split(new string[] { "{", ",", "}" }, StringSplitOptions.RemoveEmptyEntries);
                if (starts.Length != 2) return;

                string[] contents = starts[0].Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                // The flag is compared case-sensitively; any flag other than S or E leaves the
                // cell unchanged.
                if (starts[1] == "S")
                {
                    foreach (string content in contents)
                    {
                        if (drNewTarget[item.ColumnName].ToString().StartsWith(content))
                        {
                            drNewTarget[item.ColumnName] = drNewTarget[item.ColumnName].ToString().Substring(content.Length, drNewTarget[item.ColumnName].ToString().Length - content.Length);
                            break;
                        }

                    }

                }
                else if(starts[1] == "E")
                {
                    foreach (string content in contents)
                    {
                        if (drNewTarget[item.ColumnName].ToString().EndsWith(content))
                        {
                            drNewTarget[item.ColumnName] = drNewTarget[item.ColumnName].ToString().Substring(0,drNewTarget[item.ColumnName].ToString().Length - content.Length);
                            break;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }


        /// <summary>
        /// 根据条件字段值，转换成目标值；格式如下：
        /// [列1条件值+列2+列3]
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dtReadySource"></param>
        /// <param name="drSource"></param>
        /// <param name="drNewTarget"></param>
        private void ChangeSubConditionValue(CnasConditionMapValue item, DataTable dtReadySource, DataRow drSource, DataRow drNewTarget)
        {
            // Each '+' piece is reduced to its first brace-separated part; if that part names a
            // source column, the cell text is used, otherwise the whole piece is copied literally,
            // braces included. For '{Lot}+-+{No}' with Lot 'A1' and No '7', the result is 'A1-7'.
            try
            {
                if (item.Value == null || item.Value.ToString() == "")
                {
                    return;
                }
                string strValue = "";
                string[] arrColumnConditionValues = item.Value.ToString().Split(new[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                // Values with more than three pieces are not resolved at all; the raw Value text
                // is written as it is.
                if (arrColumnConditionValues.Length < 1 || arrColumnConditionValues.Length > 3)
                {
                    strValue = item.Value.ToString();
                }
                else
                {
                    switch (arrColumnConditionValues.Length)
                    {
                        case 1:
                            // A piece made only of braces leaves no part, so index 0 throws, the
                            // catch logs it and the cell keeps its earlier value.
                            string strColumn1 = arrColumnConditionValues[0].Split(new[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (dtReadySource.Columns.Contains(strColumn1))
                                strValue = drSource[strColumn1].ToString();
                            else
                                strValue = arrColumnConditionValues[0];
                            break;
                        case 2:
                            string strColumn11 = arrColumnConditionValues[0].Split(new[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (dtReadySource.Columns.Contains(strColumn11))
                                strValue = drSource[strColumn11].ToString();
                            else
                                strValue = arrColumnConditionValues[0];


                            string strColumn22 = arrColumnConditionValues[1].Split(new[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (dtReadySource.Columns.Contains(strColumn22))
                                strValue += drSource[strColumn22].ToString();
                            else
                                strValue += arrColumnConditionValues[1];
                            break;
                        case 3:
                            string strColumn111 = arrColumnConditionValues[0].Split(new[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (dtReadySource.Columns.Contains(strColumn111))
                                strValue = drSource[strColumn111].ToString();
                            else
                                strValue = arrColumnConditionValues[0];


                            string strColumn222 = arrColumnConditionValues[1].Split(new[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (dtReadySource.Columns.Contains(strColumn222))
                                strValue += drSource[strColumn222].ToString();
                            else
                                strValue += arrColumnConditionValues[1];

                            string strColumn333 = arrColumnConditionValues[2].Split(new[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (dtReadySource.Columns.Contains(strColumn333))
                                strValue += drSource[strColumn333].ToString();
                            else
                                strValue += arrColumnConditionValues[2];
                            break;

                    }
                }
                // The assembled text replaces whatever the plain mapping wrote into this column.
                drNewTarget[item.ColumnName] = strValue;
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }


        //数据过滤评估
        private bool SourceDataFilterOperation(DataRow dr)
        {
            // Starts false, so an exception during evaluation returns false and the row is
            // skipped.
            bool ifMatch = false;
            //如果过滤条件没有设置,或者没有过滤条件集合 或者过滤条件为0
            if (syncInstrumentItem.SourceFilter == null)
            {
                return true;
            }
            if (syncInstrumentItem.SourceFilter.lstFilterConditions == null)
            {
                return true;
            }
            if (syncInstrumentItem.SourceFilter.lstFilterConditions.Count == 0)
            {
                return true;
            }

            try
            {
                List<bool> lstMatch = new List<bool>();
                // Conditions with a null value are skipped and add nothing to lstMatch. A value
                // starting with 'RegEx' is treated as a pattern after the 'RegEx:' prefix and
                // tested against the cell text with Regex.IsMatch; any other value goes to
                // IfConditionMatch.
                foreach(FilterCondition cd in syncInstrumentItem.SourceFilter.lstFilterConditions)
                {
                    bool ifItemMatch = false;
                    string strConditionValue = cd.ConditionValue;
                    if (strConditionValue == null) continue;
                    if (strConditionValue.StartsWith("RegEx"))
                    {
                        string[] regexValues = strConditionValue.Split(new[] { "RegEx:" }, StringSplitOptions.RemoveEmptyEntries);
                        // When the split gives anything other than one piece, such as a bare
                        // 'RegEx:' with no pattern, the condition is skipped.
                        if (regexValues.Length != 1)
                        {
                            continue;
                        }
                        else
                        {
                            ifItemMatch = Regex.IsMatch(dr[cd.ColumnName].ToString(), regexValues[0]);
                        }
                    }
                    else
                    {
                        ifItemMatch = IfConditionMatch(dr[cd.ColumnName], cd.Algorithm, cd.ConditionValue);
                    }
                    lstMatch.Add(ifItemMatch);
                }


                //检测条件子项的匹配性
                if (syncInstrumentItem.SourceFilter.FilterConditionLinkType == "and")
                {
                    if(lstMatch.Where((x=>x.Equals(false))).Count()>0)
                        ifMatch = false;
                    else
                        ifMatch = true;

                }
                else
                {
                    if (lstMatch.Where((x => x.Equals(true))).Count() > 0)
                        ifMatch = true;
                    else
                        ifMatch = false;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }

            return ifMatch;
        }


        /// <summary>Whether the cell meets the condition: =, &lt;&gt;, like, not like, or a numeric &gt;, &lt;, &gt;=, &lt;=.</summary>
        private static bool IfConditionMatch(object cellValue, string strAlgorithm, string strConditionValue)
        {
            // Text operators compare cell.ToString() case-sensitively, and a null cell throws in
            // those cases. Numeric operators need both sides to parse as double and are false
            // otherwise, so '>' with cell 'abc' and value '5' is false. An unknown operator is
            // also false.
            bool ifItemMatch = false;
            switch (strAlgorithm)
            {
                case "=":
                    ifItemMatch = cellValue.ToString() == strConditionValue;
                    break;
                case "<>":
                    ifItemMatch = cellValue.ToString() != strConditionValue;
                    break;
                case "like":
                    ifItemMatch = cellValue.ToString().Contains(strConditionValue);
                    break;
                case "not like":
                    ifItemMatch = !cellValue.ToString().Contains(strConditionValue);
                    break;
                case ">":
                    if (cellValue != null)
                        if (double.TryParse(cellValue.ToString(), out double dbValue1) && double.TryParse(strConditionValue, out double dbValue2))
                            ifItemMatch = dbValue1 > dbValue2;

                    break;
                case "<":
                    if (cellValue != null)
                        if (double.TryParse(cellValue.ToString(), out double dbValue3) && double.TryParse(strConditionValue, out double dbValue4))
                            ifItemMatch = dbValue3 < dbValue4;

                    break;
                case ">=":
                    if (cellValue != null)
                        if (double.TryParse(cellValue.ToString(), out double dbValue5) && double.TryParse(strConditionValue, out double dbValue6))
                            ifItemMatch = dbValue5 >= dbValue6;

                    break;
                case "<=":
                    if (cellValue != null)
                        if (double.TryParse(cellValue.ToString(), out double dbValue7) && double.TryParse(strConditionValue, out double dbValue8))
                            ifItemMatch = dbValue7 <= dbValue8;
                    break;
            }
            return ifItemMatch;
        }

        //条件取不同值
        private void ChangeIFThenConditionValue(CnasConditionMapValue item, DataTable dtReadySource, DataRow drSource, DataRow drNewTarget)
        {
            try
            {
                if (item.Value == null || item.Value.ToString() == "")
                {
                    return;
                }

                // The Value text is parsed into column, operator, value and result.
                List<IFThenConditionParams> conditionParams = GlobalCommonOperation.AnanlysisIFThenString(item.Value.ToString());
                // An empty parse result leaves the cell untouched; conditions whose column is
                // absent from the source table are skipped.
                if (conditionParams.Count > 0)
                {
                    foreach (IFThenConditionParams para in conditionParams)
                    {
                        if (!dtReadySource.Columns.Contains(para.ConditionColumnName)) continue;
                        // Every matching condition writes its result, so the last match in the list
                        // wins. With no match the cell keeps its earlier value.
                        if (IfConditionMatch(drSource[para.ConditionColumnName], para.ConditionAlgorithm, para.ConditionColumnValue))
                            drNewTarget[item.ColumnName] = para.ColumnValue;

                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }

        //截取字符串  格式如：{12,2}
        private void ChangeSubStringConditonValue(CnasConditionMapValue item, DataRow drNewTarget)
        {
            try
            {
                if (item.Value == null || item.Value.ToString() == "")
                {
                    return;
                }

                // '{2,3}' yields start 2 and length 3, so 'ABCDEFG' becomes 'CDE'. A range past
                // the end of the text throws, is logged and leaves the cell as it was.
                string[] starts = item.Value.ToString().Split(new string[] { "{", ",", "}" }, StringSplitOptions.RemoveEmptyEntries);
                if (starts.Length != 2)
                {
                    return;
                }


                string strNewValue = drNewTarget[item.ColumnName].ToString().Substring(Convert.ToInt32(starts[0]), Convert.ToInt32(starts[1]));
                drNewTarget[item.ColumnName] = strNewValue;
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
            
        }

        //分割字符串，格式如：{-,L}
        private void ChangeSplitnValue(CnasConditionMapValue item, DataRow drNewTarget)
        {
            try
            {
                if (item.Value == null || item.Value.ToString() == "")
                {
                    return;
                }

                // '{-,L}' splits the current cell on '-' and keeps the left part, so '12-34'
                // becomes '12'; with 'R' it becomes '34'. The separator cannot be a comma or a
                // brace.
                string[] starts = item.Value.ToString().Split(new string[] { "{", ",", "}" }, StringSplitOptions.RemoveEmptyEntries);
                if (starts.Length != 2) return;

                string[] strValues = drNewTarget[item.ColumnName].ToString().Split(new string[] { starts[0] }, StringSplitOptions.RemoveEmptyEntries);
                // Only exactly two non-empty parts are handled, so '1-2-3' or '-34' stays
                // unchanged.
                if (strValues.Length != 2) return;

                if (starts[1] == "L")
                {
                    drNewTarget[item.ColumnName] = strValues[0];
                }
                else if (starts[1] == "R")
                {
                    drNewTarget[item.ColumnName] = strValues[1];
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }

        //[列1#除*数值]{Subtract}[列2#乘以数值]
        private void ChangeAddSubtractConditonValue(List<CnasConditionMapValue> lstConditionMaps,CnasConditionMapValue item, DataTable dtReadySource, DataRow drSource, DataRow drNewTarget)
        {
            try
            {
                if (item.Value == null || item.Value.ToString() == "")
                {
                    return;
                }

                // Expects 'left{op}right', where each side is '[Column]' or
                // '[Column][op][number]'; splitting on braces must give exactly three pieces.
                string[] starts = item.Value.ToString().Split(new string[] { "{", "}" }, StringSplitOptions.RemoveEmptyEntries);
                if (starts.Length != 3) return;

                string strValue1 = starts[0];
                string strValue2 = starts[2];

                // Splitting '[A][*][2]' on brackets gives 'A', '*' and '2'; a side in another
                // shape gives a different count and is used without its inner operation.
                string[] starts1 = strValue1.Split(new string[] {"[","]"}, StringSplitOptions.RemoveEmptyEntries);
                if (starts1.Length < 1) return;

                string[] starts2 = strValue2.Split(new string[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                if (starts2.Length < 1) return;


                // Both columns must exist and both cells must parse as double, otherwise the cell
                // keeps its value. For example, '[A][*][2]{Subtract}[B][/][4]' with A = 10 and B =
                // 8 gives 20 - 2 = 18.
                if (dtReadySource.Columns.Contains(starts1[0]) && dtReadySource.Columns.Contains(starts2[0]))
                {
                    if(double.TryParse(drSource[starts1[0]].ToString(),out double decValue1))
                    {
                        if(double.TryParse(drSource[starts2[0]].ToString(),out double decValue2))
                        {
                            //开始计算之前先计算每个值内的运算结果
                            if (starts1.Length == 3)
                                decValue1 = GetDividedMultipliedData(decValue1, starts1[1], starts1[2]);

                            if (starts2.Length == 3)
                                decValue2 = GetDividedMultipliedData(decValue2, starts2[1], starts2[2]);

                            // The operator is matched case-insensitively against 'subtract', and
                            // any other word adds; the double result replaces the target cell.
                            drNewTarget[item.ColumnName] = starts[1].ToLower() == "subtract" ? decValue1 - decValue2 : decValue1 + decValue2;

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                AppLog.Error(ex.Message);
            }
        }

        #region 内部函数
        /// <summary>
        /// '*' multiplies and every other operator divides; if the number does not parse, db1 comes
        /// back unchanged. Division by 0 gives infinity rather than an exception.
        /// </summary>
        public double GetDividedMultipliedData(double db1, string strExpresstion, string strValue)
        {
            if (double.TryParse(strValue, out double dbValue3))
            {
                db1 = strExpresstion == "*" ? db1 * dbValue3 : db1 / dbValue3;
            }
            return db1;
        }

        //检测待插入数据格式
        public void CheckInsertDataFormat(DataTable dtTarget, ref string strErrorMsg)
        {
            // The table name comes from the first mapping entry, so LstSyncPramas must not be
            // empty; problems found by CheckData are read back through LstIllegalMsg.
            CnasDataCheck check = new CnasDataCheck()
            {
                DtReadyInsert = dtTarget,
                TargetDataBase = syncInstrumentItem.SyncTargetDBInfo,
                StrTableName = syncInstrumentItem.LstSyncPramas[0].TargetTable
            };
            check.CheckData();
            // Only the first reported problem becomes a message: if exactly one mapping targets
            // that column, its source field name is shown, otherwise the target column name. With
            // no problems, strErrorMsg is left as the caller passed it.
            if (check.LstIllegalMsg != null && check.LstIllegalMsg.Count > 0)
            {
                List<SyncParamasInfo> lstMatchParams = syncInstrumentItem.LstSyncPramas.Where((s) => s.TargetField == check.LstIllegalMsg[0].ColumnName).ToList();
                if (lstMatchParams.Count == 1)
                {
                    strErrorMsg = string.Format("数据不满足上传条件，请修改后再上传。错误数据:当前列名【{0}】,列值【{1}】", lstMatchParams[0].SourceField, check.LstIllegalMsg[0].ColumnValue);
                }
                else
                {
                    strErrorMsg = string.Format("数据不满足上传条件，请修改后再上传。错误数据:CNAS列名【{0}】,列值【{1}】", check.LstIllegalMsg[0].ColumnName, check.LstIllegalMsg[0].ColumnValue);
                }
            }
        }

        //按目标列类型转换并赋值
        private string TestConvertValueToTarget(DataRow drTarget, DataRow drSource, string strTargetColumn, string strSourceColumn, string strDateColumn)
        {
            string strErrorMsg = "";
            try
            {
                // The date column is matched case-insensitively and handled separately; every
                // other column is converted according to its declared target type.
                if (strTargetColumn.ToLower() != strDateColumn.ToLower())
                {
                    string strDataType = drTarget.Table.Columns[strTargetColumn].DataType.ToString();
                    switch (strDataType)
                    {
                        case "System.Decimal":
                            if (drSource[strSourceColumn] == null || drSource[strSourceColumn].ToString() == "")
                                drTarget[strTargetColumn] = 0;
                            else
                                drTarget[strTargetColumn] = Convert.ToDouble(drSource[strSourceColumn]);
                            break;
                        default:
                            // All other types take the source value as it is; the DataRow setter
                            // converts it or throws, and a throw becomes the returned message.
                            drTarget[strTargetColumn] = drSource[strSourceColumn];
                            break;
                    }
                }
                else
                {
                    DateTime dtValue = DateTime.Now;
                    // Parsable dates are written as 'yyyy-MM-dd HH:mm:ss' text; unparsable values
                    // are copied raw, so this method does not report a bad date.
                    if (DateTime.TryParse(drSource[strSourceColumn].ToString(), out dtValue))
                    {
                        drTarget[strTargetColumn] = dtValue.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        drTarget[strTargetColumn] = drSource[strSourceColumn];
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
            return strErrorMsg;
        }

        #endregion

    }
}
