/*
 * Represents a check box inside the text control as a non-editable text field whose single
 * character, shown in the check box font, stands for checked or unchecked. The state lives in
 * isChecked and is mirrored into the field text through IsChecked, which also marks the document
 * dirty. Each instance subscribes to the text control's shared click event and toggles only when
 * the clicked field's ID matches its own; UnsubscribeFromClicked removes that handler. Saved state
 * is written to and read from an IsChecked XML element.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using SolnoVel;
using Point = System.Drawing.Point;

namespace TextEditorPlus
{
    internal class TxCheckBox : CustomField
    {
        public const string CheckBoxFontName = "Wingdings";

        /// <summary>
        /// Both characters are compared against the field text when an existing field is wrapped,
        /// so they must match what was written when the field was created.
        /// </summary>
        private readonly string CHECKED = $"{Convert.ToChar(254)}";
        private readonly string UNCHECKED = $"{Convert.ToChar(111)}";
        

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Setting the current state again returns early, so neither the text nor the dirty
                // flag changes.
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                if (TextField != null)
                {
                    TextField.Text = value ? CHECKED : UNCHECKED;
                    TextControlManager.InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
                }
            }
        }

        /// <summary>
        /// The state is first taken from the field's text. The XML IsChecked element, if present,
        /// then overrides it through the property, which rewrites the text and marks the document
        /// dirty when the two differ.
        /// </summary>
        public TxCheckBox(ITextControlManager textControlManager, TXTextControl.TextField TextField, XmlElement node) : base(textControlManager)
        {
            this.TextField = TextField;
            // Default false or saved value
            if (this.TextField.Text == CHECKED)
            {
                isChecked = true;
            }
            else if (this.TextField.Text == UNCHECKED)
            {
                isChecked = false;
            }
            else
            {
                IsChecked = false;
            }
            PopulateParameters(node);
            TextControlManager.InnerTextControl.TextFieldClicked += mTXControl_TextFieldClicked;
        }

        public TxCheckBox(ITextControlManager textControlManager, TXTextControl.TextField TextField) : base(textControlManager)
        {
            FieldName = TextField.Name;
            FieldType = CustomFieldType.CheckBox;
            this.TextField = TextField;
            // The field takes this object's ID so that the click handler can match clicks to it.
            this.TextField.ID = ID;
            // Default false or saved value
            if (this.TextField.Text == CHECKED)
            {
                isChecked = true;
            }
            else if (this.TextField.Text == UNCHECKED)
            {
                isChecked = false;
            }
            else
            {
                IsChecked = false;
            }
            TextControlManager.InnerTextControl.TextFieldClicked += mTXControl_TextFieldClicked;
        }

        public TxCheckBox(ITextControlManager textControlManager, string dataSourceName, string fieldName) : base(textControlManager)
        {
            DataSourceName = dataSourceName;
            this.FieldName = fieldName;
            FieldType = CustomFieldType.CheckBox;
            TextField = new TXTextControl.TextField
            {
                DoubledInputPosition = true,
                Editable = false,
                Deleteable = true,
                HighlightMode = TXTextControl.HighlightMode.Always,
                Text = UNCHECKED,
                ID = ID
            };
            // The current font is saved so it can be restored once the caret sits after the new
            // field.
            string tempFontName = TextControlManager.InnerTextControl.Selection.FontName;
            int tempFontSize = TextControlManager.InnerTextControl.Selection.FontSize;
            TextControlManager.AddTextField(TextField);
            // Selecting from Start - 1 over Length covers the inserted character, so only that
            // character gets the check box font and size.
            TextControlManager.InnerTextControl.Select(TextField.Start - 1, TextField.Length);
            TextControlManager.InnerTextControl.Selection.FontName = CheckBoxFontName;
            TextControlManager.InnerTextControl.Selection.FontSize = 240;
            SetPositionAfterField();
            // The font is restored after SetPositionAfterField, so text typed next keeps the font
            // that was active before the insert.
            TextControlManager.InnerTextControl.Selection.FontName = tempFontName;
            TextControlManager.InnerTextControl.Selection.FontSize = tempFontSize;
            TextControlManager.InnerTextControl.TextFieldClicked += mTXControl_TextFieldClicked;
            ((UIElement)TextControlManager.InnerTextControl).Focus();
        }

        public void UnsubscribeFromClicked()
        {
            TextControlManager.InnerTextControl.TextFieldClicked -= mTXControl_TextFieldClicked;
        }

        public override CustomField Clone(TXTextControl.TextField textField)
        {
            var cloneCbox = base.Clone(textField) as TxCheckBox;
            cloneCbox.FieldType = CustomFieldType.CheckBox;
            // The clone needs its own subscription because the handler compares against the
            // clone's ID.
            TextControlManager.InnerTextControl.TextFieldClicked += cloneCbox.mTXControl_TextFieldClicked;
            return cloneCbox;
        }

        private void mTXControl_TextFieldClicked(object sender, TXTextControl.TextFieldEventArgs e)
        {
            // Every check box receives every click, so clicks on other fields, and any click in
            // view mode, are ignored.
            if (e.TextField.ID != ID || TextControlManager.EditMode == EditMode.View) return;
            IsChecked = !IsChecked;
            // The check box font is applied again to the replaced character; then the selection is
            // collapsed and the caret is moved past the field.
            TextControlManager.InnerTextControl.Select(TextField.Start - 1, TextField.Length);
            TextControlManager.InnerTextControl.Selection.FontName = CheckBoxFontName;
            TextControlManager.InnerTextControl.Select(TextField.Start - 1, 0);
            SetPositionAfterField();
        }

        public override bool AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            XmlElement node = SaveToXml(doc, parent);

            XmlElement xnode = doc.CreateElement("IsChecked");
            xnode.InnerText = IsChecked.ToString();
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

            XmlElement elem = (XmlElement)node.SelectSingleNode("IsChecked");
            // Without an IsChecked element, the state taken from the field text stays and false is
            // returned. Convert.ToBoolean throws on text other than true or false, in any letter
            // case.
            if (elem == null) return false;
            IsChecked = Convert.ToBoolean(elem.InnerText);

            return true;
        }
    }
}
