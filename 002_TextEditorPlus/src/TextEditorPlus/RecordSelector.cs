/*
 * Turns a stored query into one that returns a value column and a text column under the fixed
 * aliases DataValue and DataText, for filling a selection list. The column names and default text
 * come either from constructor arguments or from a saved XML element, and in both cases BuildQuery
 * runs last because it reads them. AddXmlElement writes those three settings back. The query
 * itself is not saved; it is rebuilt from the CustomQuery each time.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;

namespace TextEditorPlus
{
    public class RecordSelector
    {
        public int ControlId { get; set; }
        public string DataValueField { get; set; }
        public string DataTextField { get; set; }
        public string Query { get; set; }
        public string DefaultText { get; set; }

        public RecordSelector(CustomQuery q, string valueField, string textField, string defaultText)
        {
            DataValueField = valueField;
            DataTextField = textField;
            DefaultText = defaultText;
            BuildQuery(q.QueryText);
        }

        private void BuildQuery(string dataSourceQuery)
        {
            // The lazy group captures the text between the first select and the following from,
            // across lines and in any letter case. Example: "SELECT Id, Name FROM T" with fields
            // Id and Name becomes "SELECT Id as DataValue, Name as DataText FROM T". Replace swaps
            // every occurrence of the captured text anywhere in the query string.
            var regex = new Regex(@"select\s+(.+?)\s+from\s+", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match m = regex.Match(dataSourceQuery);
            if (m.Success)
            {
                Query = dataSourceQuery.Replace(m.Groups[1].Value, $"{DataValueField} as DataValue, {DataTextField} as DataText");
            }
            else
            {
                throw new Exception("Invalid datasource query!");
            }
        }

        public RecordSelector(CustomQuery q, XmlElement elem)
        {
            PopulateParameters(elem);
            BuildQuery(q.QueryText);
        }

        public void AddXmlElement(XmlDocument doc, XmlElement parent)
        {

            XmlElement node = doc.CreateElement("RecordSelector");
            parent.AppendChild(node);
            XmlElement xnode = doc.CreateElement("DefaultText");
            xnode.InnerText = DefaultText;
            node.AppendChild(xnode);
            xnode = doc.CreateElement("DataTextField");
            xnode.InnerText = DataTextField;
            node.AppendChild(xnode);
            xnode = doc.CreateElement("DataValueField");
            xnode.InnerText = DataValueField;
            node.AppendChild(xnode);
        }


        /// <summary>
        /// A missing element leaves the matching property unchanged, which is null when loading
        /// through the XML constructor, so BuildQuery then inserts an empty column name.
        /// </summary>
        private void PopulateParameters(XmlElement node)
        {
            XmlElement elem = (XmlElement)node.SelectSingleNode("DataTextField");
            if (elem != null)
            {
                DataTextField = elem.InnerText;
            }

            elem = (XmlElement)node.SelectSingleNode("DataValueField");
            if (elem != null)
            {
                DataValueField = elem.InnerText;
            }

            elem = (XmlElement)node.SelectSingleNode("DefaultText");
            if (elem != null)
            {
                DefaultText = elem.InnerText;
            }
        }
    }
}
