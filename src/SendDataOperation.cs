/*
 * Sends SendContent as JSON to Url+Route using the HTTP method in SendMethod, and stores the
 * outcome on the object. RequestData receives the response body, while IfSuccess and ErrorMessage
 * report failure. Set the properties first, call SendData, then read the results.
 */
using System;
using System.Web.Script.Serialization;
using System.Text;
using System.Net;
using System.IO;

namespace ZenveRex
{
    public class SendDataOperation
    {
        public string Url { set; get; }

        public string Route { set; get; }

        public string SendMethod { set; get; }

        public string RequestData { set; get; }

        public object SendContent { set; get; }

        public bool IfSuccess { set; get; }

        public string ErrorMessage { set; get; }

        public void SendData()
        {
            try
            {
                string strSendContent = new JavaScriptSerializer().Serialize(SendContent);

            byte[] bytes = Encoding.UTF8.GetBytes(strSendContent);
            // Route is appended to Url with no separator, so any slash between them must be in one
            // of the two strings.
            WebRequest webRequest = WebRequest.Create(Url+Route);
            webRequest.Method = SendMethod;
            webRequest.ContentType = "application/json";
            webRequest.ContentLength = bytes.Length;

            Stream newStream = webRequest.GetRequestStream();
            //发送请求  
            newStream.Write(bytes, 0, bytes.Length);
            newStream.Close();

            //接收请求发送过来的响应数据  
            WebResponse webResponse = webRequest.GetResponse();
            HttpWebResponse httpWebResponse = (HttpWebResponse)webResponse;
            // HttpWebRequest throws on error statuses, and those reach the catch. This else only
            // sees non-error codes other than 200, such as 201.
            if (httpWebResponse.StatusCode == HttpStatusCode.OK)
            {

                newStream = webResponse.GetResponseStream();
                StreamReader reader = new StreamReader(newStream, Encoding.UTF8);
                RequestData = reader.ReadToEnd();
                IfSuccess = true;
            }
            else {
                IfSuccess = false;
                ErrorMessage = "未能成功发送请求";
            }
            // Closing the response releases the connection for the next request.
            webResponse.Close();
            }
            catch (Exception ex)
            {
                // ErrorMessage is written only on failure, so after a success it still holds any
                // earlier message.
                IfSuccess = false;
                ErrorMessage = ex.Message;
            }
        }
    }
}
