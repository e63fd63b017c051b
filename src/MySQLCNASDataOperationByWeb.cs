/*
 * Implements the CNAS database operations by posting each request to a web API instead of opening
 * a database connection. Every method follows one pattern: it builds a SendDataOperation from the
 * base URL, a route under /CnasSync and a parameter object carrying the DataBaseCode, calls
 * SendData, and on transport success deserializes the body as JsonResult<T>. A positive code means
 * the server accepted the call, and its data is returned. Otherwise the method returns a default
 * (false, an empty DataTable, an empty string or 0) rather than throwing. Table results travel as
 * XML strings and are rebuilt into DataTables by TransConvert.XMLToDataTable.
 */
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Script.Serialization;

namespace ZenveRex
{
    public class MySQLCNASDataOperationByWeb : ICnasDataOperation
    {
        /// <summary>
        /// Read from GlobalCommonOperation.strWebApiUrl once, when the instance is constructed, so
        /// changing the global afterwards does not affect an existing instance.
        /// </summary>
        private readonly string URL = GlobalCommonOperation.strWebApiUrl;
        /// <summary>
        /// Replaced by a new request object on every call, so after a method returns it holds only
        /// the last request sent, with its IfSuccess flag and RequestData body.
        /// </summary>
        public SendDataOperation SendDataToWeb { get; set; }
        /// <summary>
        /// Returns false both when the server answers false and when the request or its code fails,
        /// so callers cannot tell a refusal from a failed call.
        /// </summary>
        public bool CheckMacMessage(DataBaseInfo dataBase, string strMac)
        {
            bool result = false;
            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/CheckMacMessage",
                SendMethod = "post",
                SendContent = new ComputeMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    MacMessage = strMac
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                // The response body is read as JSON with a code and a data field, and data is
                // typed to match what the method returns.
                JsonResult<bool> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<bool>>(SendDataToWeb.RequestData);
                // A code of zero or below marks a server-side failure: data is ignored and result
                // stays false.
                if (jsResult.code > 0)
                {
                    result = jsResult.data;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the server's table list rebuilt from XML. An empty table with no columns means
        /// the request failed or the code was not positive.
        /// </summary>
        public DataTable GetAllCNASTablesName(DataBaseInfo dataBase)
        {
            DataTable dt = new DataTable();

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/GetAllTableNameByServerName",
                SendMethod = "post",
                SendContent = new ApiBaseParam()
                {
                    DbType = dataBase.DataBaseCode
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<string> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<string>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    dt = TransConvert.XMLToDataTable(jsResult.data);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns the structure of one table. Only TableName is set inside ConditionParams, and
        /// the other condition fields are left unset.
        /// </summary>
        public DataTable GetCNASTablesStruct(string strTableName, DataBaseInfo dataBase)
        {
            DataTable dt = new DataTable();

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/GetTableStructByTableName",
                SendMethod = "post",
                SendContent = new TableMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    Condition = new ConditionParams()
                    {
                        TableName = strTableName
                    }
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<string> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<string>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    dt = TransConvert.XMLToDataTable(jsResult.data);
                }
            }

            return dt;
        }

        /// <summary>
        /// Same request shape as GetCNASTablesStruct, but posted to the type and length route, and
        /// the reply is rebuilt the same way.
        /// </summary>
        public DataTable GetCNASTableTypeLenth(string strTableName, DataBaseInfo dataBase)
        {
            DataTable dt = new DataTable();

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/GetCNASTableTypeLength",
                SendMethod = "post",
                SendContent = new TableMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    Condition = new ConditionParams()
                    {
                        TableName = strTableName
                    }
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<string> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<string>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    dt = TransConvert.XMLToDataTable(jsResult.data);
                }
            }

            return dt;
        }

        /// <summary>
        /// Sends the date column and an optional instrument column and value in the condition. The
        /// server's string is returned as is, or an empty string on any failure.
        /// </summary>
        public string GetMaxTimeByTableName(DataBaseInfo dataBase, string strTableName, string strDateColumn, string strInstrumentColumn, string strInstrumentValue)
        {
            string result = "";

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/GetMaxTimeByTableName",
                SendMethod = "post",
                SendContent = new TableMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    Condition = new ConditionParams()
                    {
                        TableName = strTableName,
                        DateColumn = strDateColumn,
                        ExColumnName = strInstrumentColumn,
                        ExColumnValue = strInstrumentValue
                    }
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<string> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<string>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    result = jsResult.data;
                }
            }

            return result;
        }

        /// <summary>
        /// Uploads the rows of dt to the target table named by the first sync parameter, with the
        /// list of columns to fill and the primary-key columns. It returns the server's count, or 0
        /// when dt or syncParamasInfos is empty or the request fails.
        /// </summary>
        public int InsertDataToCNASTable(DataTable dt, DataBaseInfo dataBase, List<SyncParamasInfo> syncParamasInfos, string strInstrumentColumn,
            List<CnasConditionMapValue> lstFixedValue = null)
        {
            int result = 0;
            // Both checks run before syncParamasInfos[0] is read below, so an empty parameter list
            // returns 0 instead of failing on the index.
            if (dt.Rows.Count <= 0) return result;
            if (syncParamasInfos.Count <= 0) return result;

            // Key names keep their original case and are not deduplicated, unlike the column list
            // built next.
            var primaryKeyInfos = syncParamasInfos.Where(p => p.IfPrimaryKey).Select(p => new { TargetField = p.TargetField });

            List<string> strMainKeys = new List<string>();
            foreach (var item in primaryKeyInfos)
            {
                strMainKeys.Add(item.TargetField);
            }
            string strColumns = "";
            string strParamColumns = "";
            // Holds each column name once and in lowercase, in this order: sync fields, then fixed
            // values, then the instrument column. For example, target fields Name, NAME and Id
            // give name, id. This list is what the server receives as ColumnNames.
            List<string> lstHaveText = new List<string>();
            foreach (SyncParamasInfo info in syncParamasInfos)
            {
                if (lstHaveText.Contains(info.TargetField.ToLower()))
                {
                    continue;
                }
                else
                {
                    strColumns = strColumns + info.TargetField + ",";
                    strParamColumns = strParamColumns + string.Format("@{0},", info.TargetField.ToLower());
                    lstHaveText.Add(info.TargetField.ToLower());
                }
            }

            if(lstFixedValue != null)
            {
                foreach (CnasConditionMapValue conditionValue in lstFixedValue)
                {
                    // Fixed values that belong to other tables are skipped. The comparison with
                    // the target table name is case-sensitive.
                    if(conditionValue.TableName != syncParamasInfos[0].TargetTable) continue;

                    if (lstHaveText.Contains(conditionValue.ColumnName.ToLower()))
                    {
                        continue;
                    }
                    else
                    {
                        strColumns = strColumns + conditionValue.ColumnName + ",";
                        strParamColumns = strParamColumns + string.Format("@{0},", conditionValue.ColumnName.ToLower());
                        lstHaveText.Add(conditionValue.ColumnName.ToLower());
                    }
                }
            }

            // The instrument column is added only when it is given and not already present, so a
            // column that is also a mapped field is sent once.
            if(!string.IsNullOrWhiteSpace(strInstrumentColumn))
            {
                if (!lstHaveText.Contains(strInstrumentColumn.ToLower()))
                {
                    strColumns = strColumns + strInstrumentColumn + ",";
                    strParamColumns = strParamColumns + string.Format("@{0},", strInstrumentColumn);
                    lstHaveText.Add(strInstrumentColumn.ToLower());
                }
            }


            // The whole DataTable is serialized to XML and sent in one request, so every row goes
            // in a single call.
            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/InsertDataToCNASTable",
                SendMethod = "post",
                SendContent = new InsertValueMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    Data = TransConvert.DataTableToXML(dt),
                    TableName = syncParamasInfos[0].TargetTable,
                    ColumnNames = lstHaveText,
                    KeyColumnNames = strMainKeys
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                // The integer in data is passed back unchanged as the method's result.
                JsonResult<int> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<int>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    result = jsResult.data;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the request succeeded, the code is positive and the server's data
        /// is true.
        /// </summary>
        public bool TestConnect(DataBaseInfo dataBase)
        {
            bool result = false;

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/CheckDatabaseLink",
                SendMethod = "post",
                SendContent = new ApiBaseParam()
                {
                    DbType = dataBase.DataBaseCode
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<bool> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<bool>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    result = jsResult.data;
                }
            }
            return result;
        }
        /// <summary>
        /// Sends the user name and password and returns the server's rows as a DataTable. A failed
        /// request or a non-positive code gives an empty table with no columns.
        /// </summary>
        public DataTable GetLoginNameByPwd(DataBaseInfo dataBase, string strUserName, string strPwd)
        {
            DataTable dt = new DataTable();

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/GetLoginMessage",
                SendMethod = "post",
                SendContent = new LoginMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    LoginName = strUserName,
                    LoginPwd = strPwd
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<string> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<string>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    dt = TransConvert.XMLToDataTable(jsResult.data);
                }
            }

            return dt;
        }

        /// <summary>
        /// The SQL text is forwarded to the server unchanged, and the result table comes back as
        /// XML.
        /// </summary>
        public DataTable GetTableData(DataBaseInfo dataBase, string strSql)
        {
            DataTable dt = new DataTable();

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/GetTableData",
                SendMethod = "post",
                SendContent = new SqlMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    StrSql = strSql
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<string> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<string>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    dt = TransConvert.XMLToDataTable(jsResult.data);
                }
            }

            return dt;
        }

        /// <summary>
        /// Uses the same SqlMessageParam as GetTableData but posts to the insert route and returns
        /// the reply's boolean.
        /// </summary>
        public bool InsertTableData(DataBaseInfo dataBase, string strSql)
        {
            bool result = false;

            SendDataToWeb = new SendDataOperation()
            {
                Url = URL,
                Route = "/CnasSync/InsertTableData",
                SendMethod = "post",
                SendContent = new SqlMessageParam()
                {
                    DbType = dataBase.DataBaseCode,
                    StrSql = strSql
                }
            };
            SendDataToWeb.SendData();
            if (SendDataToWeb.IfSuccess)
            {
                JsonResult<bool> jsResult = new JavaScriptSerializer().Deserialize<JsonResult<bool>>(SendDataToWeb.RequestData);
                if (jsResult.code > 0)
                {
                    result = jsResult.data;
                }
            }
            return result;
        }
    }
}
