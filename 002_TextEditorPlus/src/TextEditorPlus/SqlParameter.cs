/*
 * Describes one user-defined query parameter as strings (name, type name, value, optional list of
 * choices and query text) and converts it to an ADO.NET parameter when a query runs. Instances
 * come from the XML written by AddXmlElement, from CreatePredefinedSqlParameter, or from the
 * default constructor. Validate checks a value against the type name without throwing, while
 * DbSqlParameter parses the value and throws on failure. Type names are matched as the names of
 * the DbType members listed in IncludedDbTypes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;

namespace TextEditorPlus
{
    public class SqlParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string DbType { get; set; }
        public IEnumerable<string> Items { get; set; }
        public string QueryText { get; set; }
        public bool DisplayedOnToolbar { get; set; }

        /// <summary>
        /// These names carry the @ prefix, unlike Name, which gets the prefix added in
        /// DbSqlParameter.
        /// </summary>
        public static IEnumerable<string> IntegratedParameterNames = new[] { "@client", "@case" };
        /// <summary>
        /// Position in this list selects the case in CreatePredefinedSqlParameter, so reordering it
        /// changes which parameter each name builds.
        /// </summary>
        public static IEnumerable<string> PredefinedParameterNames { get; } = new List<string> { "Custom Parameter", "Inshurance", "EHC" };
        /// <summary>
        /// Each type's name matches a case in Validate and DbSqlParameter, where String falls to
        /// the pass-through branch.
        /// </summary>
        public static System.Data.DbType[] IncludedDbTypes = { System.Data.DbType.String, System.Data.DbType.Int32, System.Data.DbType.Int64, System.Data.DbType.Double, System.Data.DbType.Boolean, System.Data.DbType.DateTime, System.Data.DbType.Byte };

        public System.Data.SqlClient.SqlParameter DbSqlParameter
        {
            get
            {
                object res;
                // When a choice list exists and no value is set, the first choice is used. With an
                // empty list that choice is null, and every numeric, Boolean and DateTime parse
                // then throws. Example: DbType Int32, Value empty and Items ["5","6"] yield 5.
                string parsingStr = Items != null && string.IsNullOrEmpty(Value) ? Items.FirstOrDefault() : Value;
                try
                {
                    // Parsing uses the current culture. String, or any type name not listed here,
                    // passes the text through unchanged.
                    switch (DbType)
                    {
                        case "Int32":
                            res = Int32.Parse(parsingStr);
                            break;
                        case "Int64":
                            res = Int64.Parse(parsingStr);
                            break;
                        case "Double":
                            res = Double.Parse(parsingStr);
                            break;
                        case "Boolean":
                            res = Boolean.Parse(parsingStr);
                            break;
                        case "DateTime":
                            res = DateTime.Parse(parsingStr);
                            break;
                        case "Byte":
                            res = Byte.Parse(parsingStr);
                            break;
                        default:
                            res = parsingStr;
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any parse failure is rethrown as a plain Exception that names the type and
                    // the parameter, with the original message appended.
                    throw new Exception("Parse error for " + DbType + " parameter @" + Name + ":" + Environment.NewLine + e.Message);
                }
                // Name is stored without the @ prefix; it is added only here.
                return new System.Data.SqlClient.SqlParameter("@" + Name, res);
            }
        }

        public SqlParameter()
        { }

        /// <summary>
        /// The node must carry a Name attribute or this line throws. Every other child is optional:
        /// DbType and Value default to empty, and QueryText defaults to null.
        /// </summary>
        public SqlParameter(XmlNode node)
        {
            Name = node.Attributes["Name"].Value;
            XmlElement elem;

            elem = (XmlElement)node.SelectSingleNode("DbType");
            DbType = elem?.InnerText ?? string.Empty;

            elem = (XmlElement)node.SelectSingleNode("Value");
            Value = elem?.InnerText ?? string.Empty;

            elem = (XmlElement)node.SelectSingleNode("QueryText");
            QueryText = elem?.InnerText;

            elem = (XmlElement)node.SelectSingleNode("DisplayedOnToolbar");
            // Only the exact text True, as AddXmlElement writes it, sets the flag.
            DisplayedOnToolbar = elem?.InnerText == "True";

            var elist = node.SelectNodes("Items");

            // Items stays null unless at least one Items element exists, so an empty choice list
            // saved by AddXmlElement reloads as null.
            if (elist != null && elist.Count > 0)
            {
                var resList = new List<string>();
                foreach (XmlNode xnode in elist)
                {
                    resList.Add(xnode.InnerText);
                }
                Items = resList;
            }
        }

        public static SqlParameter CreatePredefinedSqlParameter(string predefinedParameterName)
        {
            SqlParameter result = null;

            // Index 0 (Custom Parameter) and any unknown name (-1) match no case and return null.
            int index = PredefinedParameterNames.ToList().IndexOf(predefinedParameterName);
            switch (index)
            {
                // This case supplies a query text and an empty choice list, and sets no Value.
                case 1:     //Insuranse
                    result = new SqlParameter()
                    {
                        QueryText = @"SELECT [CompanyName]
FROM [Third_Party]
Order By CompanyName",
                        Items = new string[0],
                        DisplayedOnToolbar = false,
                        DbType = "String"
                    };
                    break;
                case 2: //EHC
                    result = new SqlParameter()
                    {
                        Items = new[] { "EHC1", "EHC2" },
                        Value = "EHC1",
                        DisplayedOnToolbar = true,
                        DbType = "String"
                    };
                    break;
            }
            if (result != null)
            {
                // The predefined name itself becomes the parameter name.
                result.Name = predefinedParameterName;
            }
            return result;
        }

        /// <summary>
        /// Each choice becomes its own repeated Items element, which the XML constructor reads back
        /// in the same order.
        /// </summary>
        public void AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            XmlElement node = doc.CreateElement("SqlParameter");
            node.SetAttribute("Name", Name);
            XmlElement xnode = doc.CreateElement("DbType");
            xnode.InnerText = DbType;
            node.AppendChild(xnode);
            xnode = doc.CreateElement("Value");
            xnode.InnerText = Value;
            node.AppendChild(xnode);
            xnode = doc.CreateElement("QueryText");
            xnode.InnerText = QueryText;
            node.AppendChild(xnode);
            xnode = doc.CreateElement("DisplayedOnToolbar");
            xnode.InnerText = DisplayedOnToolbar ? "True" : "False";
            node.AppendChild(xnode);

            if (Items != null)
            {
                foreach (var item in Items)
                {
                    xnode = doc.CreateElement("Items");
                    xnode.InnerText = item;
                    node.AppendChild(xnode);
                }
            }
            // The node is built either way but is attached only when the document already has a
            // root element.
            if (doc.DocumentElement != null)
            {
                parent.AppendChild(node);
            }
        }


        public bool Validate()
        {
            return Validate(Value, DbType);
        }

        /// <summary>
        /// Unlike DbSqlParameter, this checks only the given value, with no fall-back to the first
        /// choice, and returns false instead of throwing. An unknown type name fails here, although
        /// DbSqlParameter would pass it through as text.
        /// </summary>
        public static bool Validate(string value, string dbType)
        {
            switch (dbType)
            {
                case "String":
                    return true;
                case "Int32":
                    {
                        int res;
                        return Int32.TryParse(value, out res);
                    }
                case "Int64":
                    {
                        long res;
                        return Int64.TryParse(value, out res);
                    }
                case "Double":
                    {
                        double res;
                        return Double.TryParse(value, out res);
                    }
                case "Boolean":
                    {
                        bool res;
                        return Boolean.TryParse(value, out res);
                    }
                case "DateTime":
                    {
                        DateTime res;
                        return DateTime.TryParse(value, out res);
                    }
                case "Byte":
                    {
                        byte res;
                        return Byte.TryParse(value, out res);
                    }
                default:
                    return false;
            }
        }
    }
}
