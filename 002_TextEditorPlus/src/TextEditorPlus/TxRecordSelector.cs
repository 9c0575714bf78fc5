/*
 * A record selector placed in a TX Text Control document, made of a text field that shows the
 * chosen text and a popup combo box of key/value pairs. Double-clicking the field loads the items
 * (from a SQL query when QueryText is set) and opens the popup. Picking an item writes its value
 * into the field and keeps its key, and closing the drop-down hides the popup. The text and key
 * are saved to and restored from "Text" and "SelectedValue" XML children. CreateVisualElements
 * must run before Items or SelectedKey are used, and Init must run after TextField is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using SolnoVel;
using TXTextControl;
using Veldenia.Models;
using Veldenia.Models.Extensions;

namespace TextEditorPlus
{
    public class TxRecordSelector : CustomField
    {
        #region Private fields

        private Popup popup;

        /// <summary>
        /// Read from the popup on each access, so it is null until CreateVisualElements builds the
        /// popup; Items and SelectedKey use it without a null check.
        /// </summary>
        private ComboBox comboBox => popup?.Child as ComboBox;

        private string selectedKey;

        #endregion

        #region Public properties
        public IEnumerable<KeyValuePair<string, string>> Items
        {
            get => comboBox.ItemsSource != null ? comboBox.ItemsSource.OfType<KeyValuePair<string, string>>() : null;
            set
            {
                comboBox.ItemsSource = value;
                // Index 0 is the default-text header whenever the list came through
                // SetItemsWithHeader.
                comboBox.SelectedIndex = 0;
            }

        }

        public string SelectedKey
        {
            get => selectedKey;
            // The key is stored even when no items are loaded, and is matched to an item later.
            // With no matching key, FirstOrDefault yields a pair whose key and value are null.
            // SelectedItem is assigned only when it differs, which avoids a needless
            // SelectionChanged.
            private set
            {
                selectedKey = value;
                if (Items == null) return;
                var match = Items.FirstOrDefault(item => item.Key == value);
                if (!match.Equals(comboBox.SelectedItem)) comboBox.SelectedItem = match;
            }
        }

        public string QueryText { get; private set; }

        public string DefaultText { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new field showing the default text, inserts it into the document, moves the
        /// caret past it and returns focus to the text control.
        /// </summary>
        public TxRecordSelector(ITextControlManager textControlManager, CustomQuery query) : base(textControlManager)
        {
            DefaultText = query.RecordSelector.DefaultText;
            QueryText = query.RecordSelector.Query;
            DataSourceName = query.Name;
            TextField = new TextField();
            TextField.Text = DefaultText;
            TextControlManager.AddTextField(TextField);
            SetPositionAfterField();
            CreateVisualElements();
            Init();
            TextControlManager.InnerTextControl.Focus();
        }

        /// <summary>
        /// Rebuilds a selector around an existing field, restoring its saved text and key before
        /// Init. At that point no items are loaded, so SelectedKey only stores the key. The control
        /// ID is also written back into the query's RecordSelector.
        /// </summary>
        public TxRecordSelector(ITextControlManager textControlManager, CustomQuery query, TextField field, XmlElement node) : base(textControlManager)
        {
            DefaultText = query.RecordSelector.DefaultText;
            TextField = field;
            DataSourceName = query.Name;
            QueryText = query.RecordSelector.Query;
            CreateVisualElements();
            PopulateParameters(node);
            query.RecordSelector.ControlId = ID;
            Init();
        }
        public void Update(CustomQuery query)
        {
            DefaultText = query.RecordSelector.DefaultText;
            QueryText = query.RecordSelector.Query;
            DataSourceName = query.Name;
            TextField.Text = DefaultText;
            // Cleared through the field rather than the SelectedKey setter, so the combo box
            // selection is left untouched.
            selectedKey = string.Empty;
        }

        public void Init()
        {
            TextField.Deleteable = true;
            TextField.Editable = true;
            TextField.DoubledInputPosition = true;
            TextField.ID = ID;
            FieldType = CustomFieldType.QueryRecordSelector;

            TextControlManager.InnerTextControl.TextFieldChanged += mTXControl_TextFieldChanged;
            TextControlManager.InnerTextControl.TextFieldDoubleClicked += mTXControl_TextFieldDoubleClicked;
            TextControlManager.InnerTextControl.TextFieldLeft += mTXControl_TextFieldLeft;
            TextControlManager.InnerTextControl.VScroll += InnerTextControl_VScroll;
            TextControlManager.InnerTextControl.PreviewGotKeyboardFocus += InnerTextControl_PreviewGotKeyboardFocus;
            TextControlManager.InnerTextControl.Unloaded += InnerTextControl_Unloaded;
        }

        public void CreateVisualElements()
        {
            var box = new ComboBox
            {
                Style = ResourceHelper.GetStyle("ComboBoxStyle"),
                DisplayMemberPath = "Value",
                SelectedValuePath = "Value"
            };
            // Return and Escape both close the popup and put the caret after the field; Handled
            // keeps the combo box from acting on the key as well.
            box.PreviewKeyDown += (sender, e) =>
            {
                switch (e.Key)
                {
                    case Key.Return:
                    case Key.Escape:
                        SetPositionAfterField();
                        popup.IsOpen = false;
                        e.Handled = true;
                        break;
                }
            };

            box.SelectionChanged += (sender, e) =>
            {
                // Reacts only while the popup is open, so selections made in code while it is
                // closed never overwrite the field text. Example: choosing ("7", "Smith") sets
                // selectedKey to "7" and the field text to "Smith", because SelectedValuePath is
                // Value.
                if (popup.IsOpen && comboBox.SelectedItem != null)
                {
                    selectedKey = ((KeyValuePair<string, string>)comboBox.SelectedItem).Key;
                    TextField.Text = comboBox.SelectedValue as string;
                }
            };


            box.DropDownClosed += (sender, e) =>
            {
                SetPositionAfterField();
                popup.IsOpen = false;

                // Query-based lists are dropped so the next double-click reloads them with current
                // parameters; fixed lists are kept.
                if (!string.IsNullOrEmpty(QueryText)) Items = null;
                if (!TextControlManager.ShowAdditionalElements ||
                    TextControlManager.PreviewTemplate) UpdateDataSourceFields();
            };
            popup = new Popup
            {
                Style = ResourceHelper.GetStyle("PopupStyle"),
                Child = box
            };
        }

        /// <summary>
        /// Prepends a header pair with an empty key and DefaultText unless the first value already
        /// equals it. This changes the caller's list. Example: [("1","A")] with DefaultText
        /// "Choose" becomes [("","Choose"), ("1","A")]. A null or empty list leaves Items as it
        /// was.
        /// </summary>
        public void SetItemsWithHeader(IList<KeyValuePair<string, string>> items)
        {
            if (items == null || !items.Any()) return;
            if (items[0].Value != DefaultText)
                items.Insert(0, new KeyValuePair<string, string>(string.Empty, DefaultText));
            Items = items;
        }

        /// <summary>
        /// Runs QueryText against the selected database with parameters gathered from the manager.
        /// Each row's DataValue becomes the key and DataText the value, sorted by text. Returns
        /// null when there are no rows, when the first row has no columns, or after reporting an
        /// exception.
        /// </summary>
        private IList<KeyValuePair<string, string>> LoadItemsFromDb()
        {
            try
            {
                using (var uniCpr = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    var sqlParams = Common.GetSqlParameters(TextControlManager, TextControlManager.SqlParameters, true);
                    var recordSelectorItems = uniCpr.Database.DictionaryListSqlQuery(QueryText, sqlParams).ToList();

                    if (recordSelectorItems.Any() && recordSelectorItems[0].Any())
                        return recordSelectorItems
                            .Select(item => new KeyValuePair<string, string>(item["DataValue"].ToString(), item["DataText"].ToString()))
                            .OrderBy(item => item.Value).ToList();
                }
            }
            catch (System.Exception ex)
            {
                Common.ShowError("Cannot retrieve RecordSelector items from database! " + ex.Message, "Error");
            }
            return null;
        }

        private void UpdateDataSourceFields()
        {
            TextControlManager.GetDbFields(DataSourceName).ToList().ForEach(item => item.DataBind());
        }

        /// <summary>
        /// Removes the given field and returns null, so no copy of the selector is produced.
        /// </summary>
        public override CustomField Clone(TextField textField)
        {
            TextControlManager.RemoveTextField(textField);
            return null;
        }
        #endregion

        #region XML
        /// <summary>
        /// The element is attached to the parent only when the document has a root element;
        /// otherwise false is returned and the element stays detached.
        /// </summary>
        public override bool AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            var element = SaveToXml(doc, parent);
            var childElement = doc.CreateElement("Text");
            childElement.InnerText = TextField.Text;
            element.AppendChild(childElement);
            childElement = doc.CreateElement("SelectedValue");
            childElement.InnerText = SelectedKey;
            element.AppendChild(childElement);

            if (doc.DocumentElement != null)
            {
                parent.AppendChild(element);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A missing child node leaves the current value in place; the result is true in every
        /// case.
        /// </summary>
        protected override bool PopulateParameters(XmlElement node)
        {
            var valueNode = (XmlElement)node.SelectSingleNode("Text");
            if (valueNode != null) TextField.Text = valueNode.InnerText;
            valueNode = (XmlElement)node.SelectSingleNode("SelectedValue");
            if (valueNode != null) SelectedKey = valueNode.InnerText;
            return true;
        }
        #endregion

        #region Events
        private void mTXControl_TextFieldDoubleClicked(object sender, TextFieldEventArgs e)
        {
            // Ignores double-clicks on other fields and does nothing in view mode.
            if (e.TextField.ID != ID || TextControlManager.EditMode == SolnoVel.EditMode.View) return;

            // Queued at ApplicationIdle, so it runs after the dispatcher finishes the current
            // input.
            comboBox.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                if (!string.IsNullOrEmpty(QueryText))
                    SetItemsWithHeader(LoadItemsFromDb());
                // Assigning the key to itself runs the setter, which selects the matching item in
                // the list that was just loaded.
                SelectedKey = selectedKey;
                popup.IsOpen = true;
                comboBox.Focus();
            }));
        }

        private void mTXControl_TextFieldLeft(object sender, TextFieldEventArgs e)
        {
            popup.IsOpen = false;
        }

        void mTXControl_TextFieldChanged(object sender, TextFieldEventArgs e)
        {
            // This selector's field is removed from the document entirely when its text is erased.
            if (e.TextField.ID == ID && e.TextField.Text == "")
                TextControlManager.InnerTextControl.TextFields.Remove(e.TextField);
        }

        /// <summary>
        /// The scroll, focus and unload handlers all close the popup so it does not stay open away
        /// from its field.
        /// </summary>
        void InnerTextControl_VScroll(object sender, System.EventArgs e)
        {
            if (popup.IsOpen) popup.IsOpen = false;
        }
        void InnerTextControl_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (popup.IsOpen) popup.IsOpen = false;
        }

        void InnerTextControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (popup.IsOpen) popup.IsOpen = false;
        }
        #endregion
    }
}
