/*
 * Round-trips a DataTable through XML, with its schema, so columns and types come back as well as
 * values.
 */
using System.Data;
using System.IO;

namespace CnasSynchronousCommon
{
    /// <summary>A DataTable with its schema to and from an XML string.</summary>
    public static class TransConvert
    {
        public static string DataTableToXML(DataTable dt)
        {
            // WriteXml needs a table name, so an unnamed table is given "Table"; note this renames
            // the caller's table.
            if (string.IsNullOrEmpty(dt.TableName))
                dt.TableName = "Table";
            using (StringWriter writer = new StringWriter())
            {
                dt.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        public static DataTable XMLToDataTable(string strXml)
        {
            DataTable dt = new DataTable();
            using (StringReader reader = new StringReader(strXml))
            {
                // The schema written by DataTableToXML is what lets ReadXml recreate the columns
                // here.
                dt.ReadXml(reader);
            }
            return dt;
        }
    }
}
