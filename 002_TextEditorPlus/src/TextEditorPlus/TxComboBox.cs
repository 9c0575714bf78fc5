/*
 * Attaches a drop-down choice list to an editable text field in the text control, using a WPF
 * popup that holds a combo box. A double-click on the field opens the popup with the current text
 * selected. Picking an item writes it into the field, and Return, Escape or closing the list hides
 * the popup and moves the caret past the field. Items come from a fixed list, the XML saved with
 * the document, a named data source, or QueryText run against the selected database, with a header
 * equal to DefaultText kept first. Query-backed lists are reloaded on each opening and dropped on
 * close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Veldenia.Models;
using Veldenia.Models.Extensions;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;
using Point = System.Drawing.Point;
using SolnoVel;

namespace TextEditorPlus
{
    public class TxComboBox : CustomField
    {
        /// <summary>
        /// A field whose data source has this name keeps its own item list and saves it in the XML.
        /// Any other name reloads its items from that data source on load.
        /// </summary>
        public const string CustomDataSourceName = "CustomCombobox";

        /// <summary>
        /// Reads and writes go straight to the combo box, so CreateVisualElements must have run
        /// first; otherwise comboBox is null and this throws. Assigning a list selects index 0, the
        /// header.
        /// </summary>
        public IEnumerable<string> Items
        {
            get => comboBox.ItemsSource?.OfType<string>();
            set
            {
                comboBox.ItemsSource = value;
                comboBox.SelectedIndex = 0;
            }
        }

        public string QueryText { get; set; }
        public string DefaultText { get; set; }
        private Popup popup;
        /// <summary>
        /// This is null until CreateVisualElements creates the popup.
        /// </summary>
        private ComboBox comboBox => popup?.Child as ComboBox;

        /// <summary>
        /// The visual elements are created before PopulateParameters because loading fills Items,
        /// which needs the combo box.
        /// </summary>
        public TxComboBox(ITextControlManager textControlManager, TXTextControl.TextField textField, XmlElement node) : base(textControlManager)
        {
            TextField = textField;
            FieldType = CustomFieldType.DropdownList;
            CreateVisualElements();
            PopulateParameters(node);
            AttachEventHandlers();
            TextControlManager.InnerTextControl.TextFieldLeft += mTXControl_TextFieldLeft;
            TextControlManager.InnerTextControl.TextFieldChanged += mTXControl_TextFieldChanged;
            TextControlManager.InnerTextControl.TextFieldEntered += mTXControl_TextFieldEntered;
        }

        public TxComboBox(ITextControlManager textControlManager, IList<string> items, string datasourceName, string fieldName, string queryText, string defaultText) : base(textControlManager)
        {
            QueryText = queryText;
            DataSourceName = datasourceName;
            FieldName = fieldName;
            DefaultText = defaultText;
            FieldType = CustomFieldType.DropdownList;
            // The new field takes this object's ID, which the double-click and change handlers use
            // to recognise it.
            var textField = new TXTextControl.TextField
            {
                Deleteable = true,
                Editable = true,
                HighlightMode = TXTextControl.HighlightMode.Always,
                DoubledInputPosition = true,
                ID = ID,
                Text = defaultText
            };
            TextField = textField;
            TextControlManager.AddTextField(textField);
            SetPositionAfterField();
            CreateVisualElements();
            AttachEventHandlers();
            // A non-empty query takes precedence, and the passed items are then ignored.
            if (string.IsNullOrEmpty(queryText))
            {
                SetItemsWithHeader(items);
            }
            else
            {
                SetItemsWithHeader(LoadItemsFromDb());
            }
            ((UIElement)TextControlManager.InnerTextControl).Focus();
        }



        private void CreateVisualElements()
        {
            var cbox = new ComboBox
            {
                Style = ResourceHelper.GetStyle("ComboBoxStyle")
            };
            // Return and Escape are handled here, so the key closes the popup and returns the
            // caret after the field instead of reaching the combo box.
            cbox.PreviewKeyDown += (sender, e) =>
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
            cbox.SelectionChanged += (sender, e) =>
            {
                // Selection changes made while the popup is closed, such as the index-0 selection
                // when Items is assigned, must not overwrite the field text.
                if (!popup.IsOpen)
                {
                    return;
                }
                TextField.Text = comboBox.SelectedItem as string;
            };
            cbox.DropDownClosed += (sender, e) =>
            {
                SetPositionAfterField();
                popup.IsOpen = false;
                // Query-backed items are dropped on close and loaded again on the next
                // double-click, so each opening runs the query with the current parameter values.
                if (!string.IsNullOrEmpty(QueryText))
                {
                    Items = null;
                }
            };
            popup = new Popup { Style = ResourceHelper.GetStyle("PopupStyle"), Child = cbox };
        }

        public override CustomField Clone(TXTextControl.TextField textField)
        {
            // The clone builds its own popup and handlers. Its items are copied from this instance
            // or reloaded through this instance's query.
            var cloneBox = base.Clone(textField) as TxComboBox;
            cloneBox.FieldType = CustomFieldType.DropdownList;
            cloneBox.CreateVisualElements();
            cloneBox.AttachEventHandlers();
            if (string.IsNullOrEmpty(QueryText))
            {
                // Items is read from this instance, not the clone; a null Items here leaves the
                // clone's items unset.
                cloneBox.SetItemsWithHeader(Items?.ToList());
            }
            else
            {
                cloneBox.SetItemsWithHeader(LoadItemsFromDb());
            }
            return cloneBox;
        }

        /// <summary>
        /// These handlers open the popup on a double-click of this field, and close it whenever the
        /// text control scrolls, takes keyboard focus or unloads.
        /// </summary>
        public void AttachEventHandlers()
        {
            TextControlManager.InnerTextControl.TextFieldDoubleClicked += mTXControl_TextFieldDoubleClicked;
            TextControlManager.InnerTextControl.VScroll += InnerTextControl_VScroll;
            ((UIElement)TextControlManager.InnerTextControl).PreviewGotKeyboardFocus += InnerTextControl_PreviewGotKeyboardFocus;
            ((FrameworkElement)TextControlManager.InnerTextControl).Unloaded += InnerTextControl_Unloaded;
        }

        /// <summary>
        /// Inserts DefaultText at the front of the caller's own list unless it is already first, so
        /// the list must allow Insert. Null or empty input returns without touching Items. Example:
        /// ["A","B"] with DefaultText "Choose" becomes ["Choose","A","B"], while ["Choose","A"] is
        /// kept as it is.
        /// </summary>
        public void SetItemsWithHeader(IList<string> items)
        {
            if (items == null || !items.Any())
            {
                return;
            }
            if (items[0] != DefaultText)
            {
                items.Insert(0, DefaultText);
            }
            Items = items;
        }

        /// <summary>
        /// Works on a copy and removes only a leading DefaultText. A list holding just the header
        /// yields an empty list, while no items at all yields null.
        /// </summary>
        public IEnumerable<string> GetItemsWithoutHeader()
        {
            if (Items == null || !Items.Any())
            {
                return null;
            }
            var list = Items.ToList();
            if (list[0] == DefaultText)
            {
                list.Remove(list[0]);
            }
            return list;
        }

        private void mTXControl_TextFieldDoubleClicked(object sender, TXTextControl.TextFieldEventArgs e)
        {
            if (e.TextField.ID != ID || TextControlManager.EditMode == EditMode.View)
            {
                return;
            }
            // Opening is queued on the dispatcher at idle priority, so it runs after the
            // double-click itself has been processed.
            comboBox.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                if (!string.IsNullOrEmpty(QueryText))
                {
                    SetItemsWithHeader(LoadItemsFromDb());
                }
                // The current text is selected before IsOpen is set, so the SelectionChanged
                // handler ignores this change.
                comboBox.SelectedItem = TextField.Text;
                popup.IsOpen = true;
                comboBox.Focus();
            }));
        }

        private void InnerTextControl_VScroll(object sender, EventArgs e)
        {
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        private void InnerTextControl_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        private void InnerTextControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        private void mTXControl_TextFieldEntered(object sender, TXTextControl.TextFieldEventArgs e)
        {
        }


        protected override bool PopulateParameters(XmlElement node)
        {
            LoadFromXml(node);
            XmlElement elem = (XmlElement)node.SelectSingleNode("IsActive");
            // DefaultText is read before any items are set, so SetItemsWithHeader compares against
            // the header saved with the field.
            elem = (XmlElement)node.SelectSingleNode("DefaultText");
            if (elem != null)
            {
                DefaultText = elem.InnerText;
            }

            elem = (XmlElement)node.SelectSingleNode("Text");
            if (elem != null)
            {
                TextField.Text = elem.InnerText;
            }

            elem = (XmlElement)node.SelectSingleNode("QueryText");
            if (elem != null)
            {
                QueryText = elem.InnerText;
            }
            List<string> items = new List<string>();
            // SelectNodes returns a list even when nothing matches, and SetItemsWithHeader ignores
            // the resulting empty list. Saved items already start with the header, so no second
            // copy is inserted.
            XmlNodeList elist = node.SelectNodes("ListItems");
            if (elist != null)
            {
                foreach (XmlNode xnode in elist)
                {
                    items.Add(xnode.InnerText);
                }
                SetItemsWithHeader(items);
            }
            elem = (XmlElement)node.SelectSingleNode("DataSourceName");
            if (elem != null)
            {
                DataSourceName = elem.InnerText;
                // For any data source other than the custom one, the database list replaces the
                // items read from the XML.
                if (DataSourceName != CustomDataSourceName)
                {
                    items = Common.LoadListFromDataBase(DataSourceName);
                    SetItemsWithHeader(items);
                }
            }
            return true;
        }

        internal IList<string> LoadItemsFromDb()
        {
            try
            {
                // Runs QueryText with the parameters collected from the manager's SqlParameters
                // and keeps the first entry of each result row as a string. Example: rows {Name:
                // "A"} and {Name: "B"} give ["A","B"].
                using (var db = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    var sqlparameters = Common.GetSqlParameters(TextControlManager, TextControlManager.SqlParameters, true);
                    var resultList = db.Database.DictionaryListSqlQuery(QueryText, sqlparameters).ToList();
                    if (resultList.Any() && resultList[0].Any())
                    {
                        return resultList.Select(item => item.First().Value.ToString()).ToList();
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the error is shown and null is returned, which SetItemsWithHeader
                // ignores, leaving the current items as they are.
                Common.ShowError("Cannot retrieve combobox items from database! " + e.Message, "Error");
// ReSharper disable once RedundantJumpStatement
                return null;
            }
            // No rows, or a first row with no entries, also give null.
            return null;
        }

        public override bool AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            var node = SaveToXml(doc, parent);
            XmlElement xnode;
            // Items are written only for a custom list without a query that has at least one entry
            // besides the header. They are written with the header included, which
            // SetItemsWithHeader recognises on reload.
            if (DataSourceName == CustomDataSourceName && string.IsNullOrEmpty(QueryText) && GetItemsWithoutHeader() != null)
            {
                foreach (var item in Items)
                {
                    xnode = doc.CreateElement("ListItems");
                    xnode.InnerText = item;
                    node.AppendChild(xnode);
                }
            }
            xnode = doc.CreateElement("Text");
            xnode.InnerText = TextField.Text;
            node.AppendChild(xnode);

            xnode = doc.CreateElement("DefaultText");
            xnode.InnerText = DefaultText;
            node.AppendChild(xnode);

            // IsActive is always saved as False.
            xnode = doc.CreateElement("IsActive");
            xnode.InnerText = "False";
            node.AppendChild(xnode);

            xnode = doc.CreateElement("QueryText");
            xnode.InnerText = QueryText;
            node.AppendChild(xnode);

            // The node is attached only when the document has a root element, and the return value
            // reports whether it was.
            if (doc.DocumentElement != null)
            {
                parent.AppendChild(node);
                return true;
            }
            return false;
        }


        /// <summary>
        /// This handler is not filtered by ID, so leaving any text field closes this popup. This
        /// handler and TextFieldChanged are subscribed only by the XML-loading constructor.
        /// </summary>
        private void mTXControl_TextFieldLeft(object sender, TXTextControl.TextFieldEventArgs e)
        {
            popup.IsOpen = false;
            CleanTextField(e.TextField);
        }

        private void mTXControl_TextFieldChanged(object sender, TXTextControl.TextFieldEventArgs e)
        {
            // Only this field is acted on, and only once its text has become empty; the field is
            // then removed from the document.
            if (e.TextField.ID != ID || e.TextField.Text != "")
            {
                return;
            }
            TextControlManager.InnerTextControl.TextFields.Remove(e.TextField);
        }

        private void CleanTextField(TXTextControl.TextField TextField)
        {
        }


        private void m_ListItemsBox_SelectedValueChanged(object sender, EventArgs e)
        {
            TextField.Text = comboBox.Text;
            TextControlManager.InnerTextControl.InputPosition = new TXTextControl.InputPosition(TextField.Start - 1, TXTextControl.TextFieldPosition.OutsideTextField);
            ((UIElement)TextControlManager.InnerTextControl).Focus();
            popup.IsOpen = false;
        }
    }
}
