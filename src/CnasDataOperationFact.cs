/*
 * Picks the intermediate-database access object from two settings taken from
 * GlobalCommonOperation: the target database type, and a flag that chooses the web API route for
 * MySQL.
 */
using System;

namespace ZenveRex
{
    /// <summary>
    /// 中间库数据操作对象工厂
    /// </summary>
   public class CnasDataOperationFact
    {
        /// <summary>
        /// Static initializers run once, when the class is first used, so later changes to the
        /// global settings are not seen here.
        /// </summary>
        static string strStartWebApi = GlobalCommonOperation.strStartWebApi;
        static string strDataType = GlobalCommonOperation.strTargetDbType;
        /// <summary>
        /// 获取本地数据中间库数据操作对象
        /// </summary>
        /// <returns></returns>
        public static ICnasDataOperation CnasDataOperation()
        {
            ICnasDataOperation obj;
            // strDataType must not be null because ToUpper is called on it. Matching ignores case,
            // and any unlisted type, such as "SQLSERVER", falls back to the DB2 object.
            switch (strDataType.ToUpper())
            {
                case "MYSQL":
                    // Only the exact string "1" selects the web-based MySQL object.
                    if (strStartWebApi == "1")
                    {
                        obj = new MySQLCNASDataOperationByWeb();
                    }
                    else {
                        obj = new MySQLCNASDataOperation();
                    }
                    break;
                case "ORACLE":
                    obj = new OracleCnasDataOperation();
                    break;
                case "POSTGRESQL":
                    obj = new PostgreSQLSQLCNASDataOperation();
                    break;
                case "DB2":
                    obj = new DB2CNASDataOperation();
                    break;
                default:
                    obj = new DB2CNASDataOperation();
                    break;
            }
            return obj;
        }
    }
}
