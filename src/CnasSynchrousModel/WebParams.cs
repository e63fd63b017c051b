/*
 * Request bodies and the reply envelope that are serialized to and from JSON for the CNAS web API.
 * Each request class adds the fields of one call to the DbType of ApiBaseParam, and each reply
 * carries its payload in JsonResult<T> beside a status code.
 */
using System;
using System.Collections.Generic;

namespace CnasSynchrousModel
{
    // Bodies and replies of the CNAS web API.

    [Serializable]
    public class JsonResult<T>
    {
        /// <summary>Above zero on success.</summary>
        public int code { get; set; }
        public T data { get; set; }
    }

    [Serializable]
    public class ApiBaseParam
    {
        public string DbType { get; set; }
    }

    [Serializable]
    public class ComputeMessageParam : ApiBaseParam
    {
        public string MacMessage { get; set; }
    }

    [Serializable]
    public class TableMessageParam : ApiBaseParam
    {
        public ConditionParams Condition { get; set; }
    }

    [Serializable]
    public class InsertValueMessageParam : ApiBaseParam
    {
        /// <summary>The rows as TransConvert XML.</summary>
        public string Data { get; set; }
        public string TableName { get; set; }
        public List<string> ColumnNames { get; set; }
        public List<string> KeyColumnNames { get; set; }
    }

    [Serializable]
    public class LoginMessageParam : ApiBaseParam
    {
        public string LoginName { get; set; }
        public string LoginPwd { get; set; }
    }

    [Serializable]
    public class SqlMessageParam : ApiBaseParam
    {
        /// <summary>
        /// StrSql holds a complete SQL statement rather than parts of one, and CnasSyncServer hands
        /// it on unchanged.
        /// </summary>
        public string StrSql { get; set; }
    }
}
