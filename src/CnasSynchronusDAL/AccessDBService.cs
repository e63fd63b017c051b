using CnasSynchronusIDAL;
using CnasSynchrousModel;
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;

namespace CnasSynchronusDAL
{
    /// <summary>An instrument's Access file, reached through ODBC with the configured connection template.</summary>
    public class AccessDBService : SourceDBServiceBase<AccessOpenParams>, IAccessService
    {
        /// <summary>
        /// The template's {0} is the file, {1} the user, {2} the password. The driver is native
        /// code, so the file is named with this system's separator.
        /// </summary>
        protected override DbConnection CreateConnection(AccessOpenParams openParams)
        {
            return new OdbcConnection((openParams.AccessVersionInfo ?? "").Replace("{0}", openParams.StrPath.Replace('\\', Path.DirectorySeparatorChar))
                .Replace("{1}", openParams.StrUser ?? "").Replace("{2}", openParams.StrPwd ?? ""));
        }

        /// <summary>The user tables, from Access's own catalog.</summary>
        protected override string TablesSql
        {
            get { return "SELECT Name FROM MSysObjects WHERE Type = 1 AND Flags = 0 ORDER BY Name"; }
        }

        protected override string AutoSql(AccessOpenParams openParams)
        {
            return openParams.autoSql;
        }

        protected override string ParamMarker { get { return ""; } }

        /// <summary>ODBC parameters are positional.</summary>
        protected override string Placeholder(string strName)
        {
            return "?";
        }

        /// <summary>With a special date format set, the date is bound as text in that format.</summary>
        protected override object DateParameter(AccessOpenParams openParams, string strDate)
        {
            DateTime dateTime;
            if (!string.IsNullOrEmpty(openParams.AccessSpecialDateFormat) && DateTime.TryParse(strDate, out dateTime))
                return dateTime.ToString(openParams.AccessSpecialDateFormat);
            return base.DateParameter(openParams, strDate);
        }
    }
}
