/*
 * Holds static settings and helpers shared by the synchronisation code. The helpers convert
 * between instrument title strings and InstrumentType, and check that an instrument's field
 * mapping includes the key columns dictPrimaryKey requires for its type. They also parse IF/THEN
 * rule text and copy rows and objects. The public static fields can be changed and are shared by
 * every caller, with no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CnasSynchrousModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace ZenveRex
{
    public class GlobalCommonOperation
    {
        #region 常量、公共属性定义
        public static string strUserName = "";
        public static string strLoginName = "";
        public static string strStartWebApi = "";
        public static string strStartGeneralVersion = "";
        public static string strWebApiUrl = "";
        public static string strTargetDbType = "MYSQL";
        /// <summary>
        /// Maps an instrument title to the SourceField names its mapping must include.
        /// CheckInstuDataHaveKey looks entries up by title, so these keys must match the titles
        /// used in GetInstruTypeBySelectedItem.
        /// </summary>
        public static Dictionary<string, List<string>> dictPrimaryKey = new Dictionary<string, List<string>>
        {
            {"水分仪",new List<string> {"SerialNumber" }},
            {"测硫仪",new List<string> {"id" }},
            {"工业分析仪",new List<string> {"SerialNumber" }},
            {"灰熔点",new List<string> {"SampleNo" }},
            {"红外测硫仪",new List<string> {"Number" }},
        };
        #endregion
        public static InstrumentType GetInstruTypeBySelectedItem(string strTitle)
        {
            // Matching is exact and case-sensitive; any title not listed, including null, yields
            // AllType.
            InstrumentType instrumentType = InstrumentType.AllType;
            switch (strTitle)
            {
                case "水分仪":
                    instrumentType = InstrumentType.Moisture;
                    break;
                case "测硫仪":
                    instrumentType = InstrumentType.Sulfur;
                    break;
                case "灰熔点":
                    instrumentType = InstrumentType.AshMeltingPoint;
                    break;
                case "红外测硫仪":
                    instrumentType = InstrumentType.DirectSulfur;
                    break;
                case "工业分析仪":
                    instrumentType = InstrumentType.ProximateAnalysis;
                    break;
                case "元素分析仪":
                    instrumentType = InstrumentType.ElementAnal;
                    break;
                case "量热仪":
                    instrumentType = InstrumentType.Calorimeter;
                    break;
                default:
                    instrumentType = InstrumentType.AllType;
                    break;
            }
            return instrumentType;
        }

        /// <summary>
        /// AllType and unknown types give an empty title.
        /// </summary>
        public static string GetTitleByInstruType(InstrumentType type)
        {
            // For the seven listed types this is the inverse of GetInstruTypeBySelectedItem, so
            // those titles round-trip.
            string strTitle = "";
            switch (type)
            {
                case InstrumentType.Sulfur:
                    strTitle = "测硫仪";
                    break;
                case InstrumentType.ProximateAnalysis:
                    strTitle = "工业分析仪";
                    break;
                case InstrumentType.AshMeltingPoint:
                    strTitle = "灰熔点";
                    break;
                case InstrumentType.Moisture:
                    strTitle = "水分仪";
                    break;
                case InstrumentType.DirectSulfur:
                    strTitle = "红外测硫仪";
                    break;
                case InstrumentType.Calorimeter:
                    strTitle = "量热仪";
                    break;
                case InstrumentType.ElementAnal:
                    strTitle = "元素分析仪";
                    break;
                case InstrumentType.AllType:
                default:
                    strTitle = "";
                    break;
            }
            return strTitle;
        }

        /// <summary>
        /// 检查指令数据中是否包含关键列
        /// </summary>
        public static string CheckInstuDataHaveKey(List<SyncInstrumentItemInfo> itemInfos)
        {
            // Every item is checked and each failure overwrites strMsg, so only the last failing
            // item's message is returned. An empty string means every item passed, including when
            // the list is empty.
            string strMsg = "";
            foreach (var itemInfo in itemInfos)
            {
                switch (itemInfo.InstruType)
                {
                    case InstrumentType.Sulfur:
                        // A sulfur instrument whose mapping has no SourceField exactly equal to id
                        // gets a message naming its code and the column list id.
                        if (!CheckContainPrimaryKey(itemInfo.LstSyncPramas, dictPrimaryKey["测硫仪"]))
                            strMsg = "仪器" + itemInfo.Code + "映射列必须包含唯一标识列" + ListRowToColumn(dictPrimaryKey["测硫仪"]) + "，无法保存！";
                        break;
                    case InstrumentType.ProximateAnalysis:
                        if (!CheckContainPrimaryKey(itemInfo.LstSyncPramas, dictPrimaryKey["工业分析仪"]))
                            strMsg = "仪器" + itemInfo.Code + "映射列必须包含唯一标识列" + ListRowToColumn(dictPrimaryKey["工业分析仪"]) + "，无法保存！";
                        break;
                    case InstrumentType.AshMeltingPoint:
                        if (!CheckContainPrimaryKey(itemInfo.LstSyncPramas, dictPrimaryKey["灰熔点"]))
                            strMsg = "仪器" + itemInfo.Code + "映射列必须包含唯一标识列" + ListRowToColumn(dictPrimaryKey["灰熔点"]) + "，无法保存！";
                        break;
                    case InstrumentType.Moisture:
                        if (!CheckContainPrimaryKey(itemInfo.LstSyncPramas, dictPrimaryKey["水分仪"]))
                            strMsg = "仪器" + itemInfo.Code + "映射列必须包含唯一标识列" + ListRowToColumn(dictPrimaryKey["水分仪"]) + "，无法保存！";
                        break;
                    case InstrumentType.DirectSulfur:
                        if (!CheckContainPrimaryKey(itemInfo.LstSyncPramas, dictPrimaryKey["红外测硫仪"]))
                            strMsg = "仪器" + itemInfo.Code + "映射列必须包含唯一标识列" + ListRowToColumn(dictPrimaryKey["红外测硫仪"]) + "，无法保存！";
                        break;
                    case InstrumentType.Calorimeter:
                    case InstrumentType.ElementAnal:
                        // These types have no key columns in dictPrimaryKey, so they pass.
                        break;
                    case InstrumentType.AllType:
                    default:
                        // An item with AllType or an unlisted type is rejected outright, before
                        // any key check.
                        strMsg = "仪器" + itemInfo.Code + "未指定仪器类型，无法保存，请先制定仪器类型！";
                        break;
                }
            }
            return strMsg;
        }

        /// <summary>
        /// 辅助方法，判断是否在映射列中包含关键列
        /// </summary>
        private static bool CheckContainPrimaryKey(List<SyncParamasInfo> syncParamasInfos, List<string> primaryKeys)
        {
            // Starts true, so an empty key list passes. The first key with no exactly matching,
            // case-sensitive SourceField makes the result false.
            bool checkResult = true;
            foreach (string key in primaryKeys)
            {
                if (syncParamasInfos.Where(s => s.SourceField == key).Count() <= 0)
                {
                    checkResult = false;
                    break;
                }
            }
            return checkResult;

        }

        /// <summary>
        /// Joins items with commas and drops the trailing one: a and b give a,b, and an empty list
        /// gives an empty string.
        /// </summary>
        private static string ListRowToColumn(List<string> lst)
        {
            string strMsg = "";
            foreach (var str in lst)
            {
                strMsg += str + ",";
            }
            if (strMsg != "")
                strMsg = strMsg.Substring(0, strMsg.Length - 1);
            return strMsg;
        }

        public static List<IFThenConditionParams> AnanlysisIFThenString(string strString)
        {
            List<IFThenConditionParams> iFThenConditions = new List<IFThenConditionParams>();
            // Rules are separated by semicolons, and empty segments are dropped, so an empty input
            // returns an empty list; a null input throws.
            String[] strList = strString.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            if (strList.Length > 0)
            {
                foreach (var s in strList)
                {
                    // Each rule is split on IF, THEN and braces with empty pieces removed, so
                    // IF{Col}{=}{5}THEN{X} yields Col, =, 5 and X. Rules that give any other count
                    // are silently dropped. Spaces are not trimmed, so IF {Col}{=}{5}THEN{X} gives
                    // an extra space piece and is lost. Likewise, text containing IF or THEN in
                    // upper case is cut apart.
                    String[] strRows = s.Split(new string[] { "IF", "THEN", "{", "}" }, StringSplitOptions.RemoveEmptyEntries);
                    if (strRows.Length == 4)
                    {
                        IFThenConditionParams iFThenCondition = new IFThenConditionParams
                        {
                            ConditionColumnName = strRows[0],
                            ConditionAlgorithm = strRows[1],
                            ConditionColumnValue = strRows[2],
                            ColumnValue = strRows[3]
                        };
                        iFThenConditions.Add(iFThenCondition);
                    }
                }
            }
            return iFThenConditions;
        }

        /// <summary>
        /// 将一行DataRow转换为DataTable
        /// </summary>
        public static DataTable ConvertDataRowToTable(DataRow dr)
        {
            // Clone copies the columns but not the rows, and the single new row gets dr's values,
            // so dr stays in its own table; dr must belong to a table.
            DataTable dataTable = dr.Table.Clone();
            DataRow newDr = dataTable.NewRow();
            newDr.ItemArray = dr.ItemArray;
            dataTable.Rows.Add(newDr);
            return dataTable;
        }

        /// <summary>
        /// 克隆方法
        /// </summary>
        public static T Clone<T>(T RealObject)
        {
            // Deep-copies through BinaryFormatter, so T and every object it references must be
            // marked serializable or Serialize throws. The stream is rewound before it is read
            // back.
            using (Stream objectStream = new MemoryStream())
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(objectStream, RealObject);
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(objectStream);
            }
        }


    }
}
