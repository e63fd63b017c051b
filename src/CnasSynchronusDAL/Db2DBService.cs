using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Data.Common;

namespace CnasSynchronusDAL
{
    public class Db2DBService : DBServiceBase<ServerOpenParams>, IDB2DBService
    {
        protected override DbConnection CreateConnection(string strHost, string strServer, string strUser, string strPwd, string strPort)
        {
            throw new NotImplementedException();
        }

        protected override string TablesSql { get { throw new NotImplementedException(); } }

        protected override string ColumnsSql { get { throw new NotImplementedException(); } }
    }
}
