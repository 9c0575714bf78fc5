/*
 * Reads an XML string into a new DataTable with the given name through DataTable.ReadXml; the
 * XmlReader is disposed once the table is returned.
 */
using System.Data;
using System.IO;
using System.Xml;

// ReSharper disable once CheckNamespace
namespace ElteBex.DbUpdater.Utils
{
    public static class XmlHelper
    {
        public static DataTable Xml2DataTable(string tableName, string xmlString)
        {
            using (var r = XmlReader.Create(new StringReader(xmlString)))
            {
                var table = new DataTable { TableName = tableName };
                table.ReadXml(r);
                return table;
            }
        }
    }
}
