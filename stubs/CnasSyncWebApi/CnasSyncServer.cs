// Stand-in for the CNAS web API that MySQLCNASDataOperationByWeb posts to (the real service can't
// be had here). An HttpListener on a 127.0.0.1 prefix serves each /CnasSync/ route the class
// uses: it reads the JSON body into the model's parameter classes, does the work on one MariaDB
// (MySQL) database with the project's own MySqlDBService, and replies JsonResult<T>: code 1 with
// the data, code 0 on failure; tables travel as TransConvert XML. DbType is not used: the
// stand-in serves only the database given at its start.
using CnasSynchronousCommon;
using CnasSynchronusDAL;
using CnasSynchrousModel;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace CnasSyncWebApi
{
    public sealed class CnasSyncServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly DataBaseInfo dataBase;
        private readonly MySqlDBService service = new MySqlDBService();
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public CnasSyncServer(string strPrefix, DataBaseInfo dataBase)
        {
            this.dataBase = dataBase;
            listener.Prefixes.Add(strPrefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string strBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string strReply;
                try
                {
                    strReply = Handle(context.Request.Url.AbsolutePath, strBody);
                }
                catch (Exception ex)
                {
                    AppLog.Error(ex.Message);
                    strReply = serializer.Serialize(new JsonResult<string> { code = 0 });
                }
                byte[] bytes = Encoding.UTF8.GetBytes(strReply);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Reply<T>(T data)
        {
            return serializer.Serialize(new JsonResult<T> { code = 1, data = data });
        }

        private string Table(DataTable dt)
        {
            return Reply(TransConvert.DataTableToXML(dt));
        }

        private string Handle(string strRoute, string strBody)
        {
            switch (strRoute)
            {
                case "/CnasSync/CheckMacMessage":
                    return Reply(service.CheckMacMessage(dataBase, serializer.Deserialize<ComputeMessageParam>(strBody).MacMessage));
                case "/CnasSync/GetAllTableNameByServerName":
                    return Table(service.GetAllCNASTablesName(dataBase));
                case "/CnasSync/GetTableStructByTableName":
                    return Table(service.GetCNASTablesStruct(serializer.Deserialize<TableMessageParam>(strBody).Condition.TableName, dataBase));
                case "/CnasSync/GetCNASTableTypeLength":
                    return Table(service.GetCNASTableTypeLenth(serializer.Deserialize<TableMessageParam>(strBody).Condition.TableName, dataBase));
                case "/CnasSync/GetMaxTimeByTableName":
                    ConditionParams condition = serializer.Deserialize<TableMessageParam>(strBody).Condition;
                    return Reply(service.GetMaxTimeByTableName(dataBase, condition.TableName, condition.DateColumn, condition.ExColumnName, condition.ExColumnValue));
                case "/CnasSync/InsertDataToCNASTable":
                    InsertValueMessageParam insert = serializer.Deserialize<InsertValueMessageParam>(strBody);
                    return Reply(service.WriteRows(dataBase, insert.TableName, insert.ColumnNames, insert.KeyColumnNames, TransConvert.XMLToDataTable(insert.Data)));
                case "/CnasSync/CheckDatabaseLink":
                    return Reply(service.TestConnect(dataBase.DBHost, dataBase.DBName, dataBase.DBUser, dataBase.DBPwd, dataBase.DBPort));
                case "/CnasSync/GetLoginMessage":
                    LoginMessageParam login = serializer.Deserialize<LoginMessageParam>(strBody);
                    return Table(service.GetLoginNameByPwd(dataBase, login.LoginName, login.LoginPwd));
                case "/CnasSync/GetTableData":
                    return Table(service.GetTableData(dataBase, serializer.Deserialize<SqlMessageParam>(strBody).StrSql));
                case "/CnasSync/InsertTableData":
                    return Reply(service.InsertTableData(dataBase, serializer.Deserialize<SqlMessageParam>(strBody).StrSql));
                default:
                    return serializer.Serialize(new JsonResult<string> { code = 0 });
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
