/*
 * Base class for editor fields stored in the custom XML file. Each field pairs an id with a
 * TextControl TextField or, for merge fields, a MergeField wrapper, plus data source, field name
 * and format text. Ids come from one static counter shared by all subclasses. The constructor,
 * NextID and Clone bump it, and assigning a larger id raises it, so ids issued after loading stay
 * above the loaded ones. SaveToXml writes the common elements and LoadFromXml reads them back;
 * subclasses handle their own parameters through AddXmlElement and PopulateParameters.
 */
using System;
using SolnoVel;
using TXTextControl;
using TXTextControl.DocumentServer.Fields;
using System.Xml;
using System.Collections.Generic;
using Veldenia.Models.Extensions;
using Veldenia.Models;
using System.Windows;
using System.Data.SqlClient;
using System.Linq;

namespace TextEditorPlus
{
    public abstract class CustomField
    {
        #region fields
        /// <summary>
        /// Highest id issued or assigned so far across every instance; it only increases.
        /// </summary>
        private static int idCounter = 0;
        private TextField mTextField;
        private MergeField mDbField;
        private int mId;
        #endregion

        #region abstract methods

        public abstract bool AddXmlElement(XmlDocument doc, XmlElement parent);

        // when loading data from the custum xml file, populate the parameters stored in node child elements
        // node represents the xml-element to be proccessed (for example MergeField, ComboBox etc...)
        protected abstract bool PopulateParameters(XmlElement node);

        #endregion

        #region properties
        public ITextControlManager TextControlManager { get; }
        /// <summary>
        /// Holds reference to TextField object for use while converting text using templates
        /// </summary>
        public TextField TextField
        {
            get { return mTextField; }
            set { mTextField = value; }
        }

        /// <summary>
        /// Holds reference to MergeField object for use while converting text using templates
        /// </summary>
        public MergeField DatabaseField
        {
            get { return mDbField; }
            set { mDbField = value; }
        }

        public string DataSourceName { get; set; }

        public string TextFormat { get; set; }

        public string FieldName { get; set; }

        public virtual string FormattedText
        {
            get
            {
                return TextField.Text;
            }
        }

        public CustomFieldType FieldType { get; set; }

        public int ID
        {
            get { return mId; }
            // Assigning an id larger than the counter raises the counter. For example, loading id
            // 40 while the counter is 12 makes the next issued id 41.
            set
            {
                mId = value;
                if (idCounter < mId) idCounter = mId;
            }
        }

        // return the next available id value
        public int NextID
        {
            get
            {
                return ++idCounter;
            }
        }
        #endregion

        #region constructor
        internal CustomField(ITextControlManager textControlManager)
        {
            // Every construction reserves a new id even when LoadFromXml later overwrites it, so
            // ids can have gaps.
            idCounter++;
            mId = idCounter;
            TextControlManager = textControlManager;
        }
        #endregion


        /// <summary>
        /// Puts the input position at Start + Length - 1 with InsideNextTextField, placing the
        /// caret at the field's end boundary so typing continues after it.
        /// </summary>
        protected void SetPositionAfterField()
        {
            TextControlManager.InnerTextControl.InputPosition =
                new InputPosition(TextField.Start + TextField.Length - 1, TextFieldPosition.InsideNextTextField);
        }

        #region Save As XML
        // 1st step: save the CustumField class itself as a xml element  
        // 2nd : create subelements and append it
        // last: returns a new xml element with the values, to be added by the caller classes
        public XmlElement SaveToXml(XmlDocument doc, XmlElement parent)
        {
            // The element name is the enum member name, which LoadFromXml parses back with
            // Enum.Parse, so renaming a CustomFieldType member makes stored elements unreadable.
            XmlElement returnElement = doc.CreateElement(FieldType.ToString());
            returnElement.SetAttribute("id", ID.ToString());

            XmlElement xmlElement = doc.CreateElement("DataSourceName");
            xmlElement.InnerText = DataSourceName;
            returnElement.AppendChild(xmlElement);

            xmlElement = doc.CreateElement("FieldName");
            xmlElement.InnerText = FieldName;
            returnElement.AppendChild(xmlElement);

            xmlElement = doc.CreateElement("Format");
            xmlElement.InnerText = TextFormat;
            returnElement.AppendChild(xmlElement);
            return returnElement;
        }
        #endregion

        #region Load From XML
        public bool LoadFromXml(XmlElement node)
        {
            bool returnValue = true;
            // A missing id attribute yields an empty string, and Convert.ToInt32 then throws; an
            // unknown element name makes Enum.Parse throw. Missing child elements leave the
            // matching properties unchanged.
            ID = Convert.ToInt32(node.GetAttribute("id"));
            FieldType = (CustomFieldType)Enum.Parse(typeof(CustomFieldType), node.Name);
            XmlElement xmlElement;
            xmlElement = (XmlElement)node.SelectSingleNode("DataSourceName");
            if (xmlElement != null)
            {
                DataSourceName = xmlElement.InnerText;
            }
            xmlElement = (XmlElement)node.SelectSingleNode("FieldName");
            if (xmlElement != null)
            {
                FieldName = xmlElement.InnerText;
            }
            xmlElement = (XmlElement)node.SelectSingleNode("Format");
            if(xmlElement != null)
            {
                TextFormat = xmlElement.InnerText;
            }
            return returnValue;
        }
        #endregion

        #region memberwise cloning 
        // this is a shallow cloning not a deep cloning.
        public virtual CustomField Clone(TextField textField)
        {
            // MemberwiseClone copies every field, so the clone shares TextField and DatabaseField
            // references until they are replaced below. The clone and the given text field both
            // receive the same fresh id.
            var returnCustomField = MemberwiseClone() as CustomField;
            returnCustomField.ID = textField.ID = ++idCounter;
            // An application field of type MERGEFIELD gets a new MergeField wrapper, other
            // application fields keep the copied references, and a plain text field replaces
            // TextField.
            if (textField is ApplicationField)
            {
                // handle the Database and txtField special cased
                ApplicationField appField = (ApplicationField)textField;
                if (appField.TypeName == @"MERGEFIELD")
                {
                    returnCustomField.DatabaseField = new MergeField(appField);
                }
            }
            else
            {
                returnCustomField.TextField = textField;
            }
            return returnCustomField;
        }
        #endregion

        /// <summary>
        /// Orders fields by ascending ID; when either argument is null the result is -1.
        /// </summary>
        public class CustomFieldComparer : IComparer<CustomField>
        {
            public int Compare(CustomField x, CustomField y)
            {
                if(x == null || y == null)
                {
                    return -1;
                }
                else
                {
                    if(x.ID == y.ID)
                    {
                        return 0;
                    }
                    else
                    {
                        return x.ID.CompareTo(y.ID);
                    }
                }
            }
        }
    }
}
