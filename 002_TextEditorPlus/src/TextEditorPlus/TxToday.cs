using System;
using System.Windows;
using System.Xml;
using SolnoVel;

namespace TextEditorPlus
{
    public class TxToday : CustomField
    {
        public override string FormattedText
        {
            get
            {
                return $"{string.Format(string.IsNullOrEmpty(TextFormat) ? "{0:d}" : "{0:" + TextFormat + "}", DateTime.Today)}";
            }
        }

        public TxToday(ITextControlManager textControlManager, TXTextControl.TextField TextField, XmlElement node) : base(textControlManager)
        {
            this.TextField = TextField;
            PopulateParameters(node);
        }

        public TxToday(ITextControlManager textControlManager, string dataSourceName, string fieldName) : base(textControlManager)
        {
            DataSourceName = dataSourceName;
            FieldName = fieldName;


             var textField = new TXTextControl.TextField
             {
                 Deleteable = true,
                 Editable = true,
                 HighlightMode = TXTextControl.HighlightMode.Always,
                 DoubledInputPosition = true,
                 ID = ID,
                 Text = FormattedText
             };
            TextField = textField;
            FieldType = CustomFieldType.Today;
            TextControlManager.AddTextField(textField);
            SetPositionAfterField();
            ((UIElement)TextControlManager.InnerTextControl).Focus();
        }

        public override CustomField Clone(TXTextControl.TextField textField)
        {
            var cloneBox = base.Clone(textField) as TxToday;
            cloneBox.FieldType = CustomFieldType.Today;
            return cloneBox;
        }

        public override bool AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            var node = SaveToXml(doc, parent);
            XmlElement xnode = doc.CreateElement("IsActive");
            xnode.InnerText = "False";
            node.AppendChild(xnode);

            if (doc.DocumentElement != null)
            {
                parent.AppendChild(node);
                return true;
            }
            return false;
        }

        protected override bool PopulateParameters(XmlElement node)
        {
            LoadFromXml(node);
            XmlElement elem = (XmlElement)node.SelectSingleNode("IsActive");
            if (elem == null) return false;
            TextField.Text = FormattedText;
            return true;
        }
    }
}
