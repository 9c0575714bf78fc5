using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using SolnoVel;
using TXTextControl;
using TXTextControl.DocumentServer.Fields;
using System.Windows;
using System.Windows.Input;
using System.Globalization;

namespace TextEditorPlus
{
    /// <summary>
    /// Date field shown as a read-only text field in the document; a double-click opens a popup
    /// DatePicker and the chosen date is written back as formatted text.
    /// </summary>
    public class TxDatePicker : CustomField
    {
        #region Constants

        private const string defaultText = "-SELECT DATE-";

        #endregion

        #region Variables

        private Popup popup;

        private DateTime? date;

        #endregion

        #region Properties

        private DatePicker datePicker
        {
            get { return popup?.Child as DatePicker; }
        }

        public DateTime? Date
        {
            set
            {
                // An empty TextFormat falls back to the "d" standard short-date pattern of the
                // current culture.
                string textFormat = string.IsNullOrEmpty(this.TextFormat) ? "d" : this.TextFormat;
                this.date = value;
                // A null date shows the placeholder text, so clearing the date restores "-SELECT
                // DATE-".
                this.TextField.Text = !this.date.HasValue ? defaultText : string.Format("{0:" + textFormat + "}", this.date);
            }
            get { return this.date; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Loads from template
        /// </summary>
        /// <param name="textControlManager"></param>
        /// <param name="TextField"></param>
        /// <param name="node"></param>
        public TxDatePicker(ITextControlManager textControlManager, TextField TextField, XmlElement node) : base(textControlManager)
        {
            this.TextField = TextField;
            // Parameters are loaded before the popup is built; the load reads TextField.Text as a
            // fallback, so TextField has to be assigned first.
            this.PopulateParameters(node);
            this.CreateVisualElements();
            this.AttachEventHandlers();
        }

        public TxDatePicker(ITextControlManager textControlManager, string dataSourceName, string fieldName) : base(textControlManager)
        {
            this.DataSourceName = dataSourceName;
            FieldName = fieldName;

            this.TextField = new TextField
            {
                Deleteable = true,
                Editable = true,
                HighlightMode = HighlightMode.Always,
                DoubledInputPosition = true,
                ID = this.ID,
                Text = TxDatePicker.defaultText
            };

            this.FieldType = CustomFieldType.DatePicker;

            this.TextControlManager.AddTextField(this.TextField);

            // Moves the caret past the new field so that further typing does not land inside it.
            this.SetPositionAfterField();

            this.CreateVisualElements();
            this.AttachEventHandlers();

            this.TextControlManager.InnerTextControl.Focus();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates changeable elemenets - textbox and combobox
        /// </summary>
        private void CreateVisualElements()
        {
            var picker = new DatePicker { Style = ResourceHelper.GetStyle("DatePickerStyle") };

            // Return commits the typed text and Escape restores the calendar from the field text;
            // any other key goes on to the picker unhandled and leaves the popup open.
            picker.PreviewKeyDown += (sender, e) =>
            {
                DateTime tempDate;

                switch (e.Key)
                {
                    case Key.Return:
                        // Return goes through Date, so the stored date value and the shown text are
                        // both updated here.
                        if (DateTime.TryParse(datePicker.Text, out tempDate))
                            Date = tempDate;
                        break;

                    case Key.Escape:
                        if (DateTime.TryParse(TextField.Text, out tempDate))
                            datePicker.SelectedDate = tempDate;
                        break;

                    default:
                        return;
                }

                // Only reached for Return or Escape, which close the popup and consume the key.
                SetPositionAfterField();
                popup.IsOpen = false;
                e.Handled = true;
            };

            picker.SelectedDateChanged += (sender, e) =>
            {
                // Selection changes made while the popup is closed, such as the preload in the
                // double-click handler, must not overwrite Date.
                if (popup.IsOpen) Date = ((DatePicker)sender).SelectedDate;
            };

            picker.CalendarClosed += (sender, e) =>
            {
                SetPositionAfterField();
                popup.IsOpen = false;
            };

            this.popup = new Popup { Style = ResourceHelper.GetStyle("PopupStyle") };
            this.popup.Child = picker;
        }

        private void SetToolTip(string value)
        {
            // Assumes the picker style supplies a ToolTip object; with no style tooltip the cast
            // yields null and setting Content throws.
            var toolTip = (ToolTip)(popup.Child as DatePicker).ToolTip;
            toolTip.Content = value;

            if (string.IsNullOrEmpty(value)) toolTip.Visibility = Visibility.Collapsed;
            else toolTip.Visibility = Visibility.Visible;
        }

        public override CustomField Clone(TextField textField)
        {
            TxDatePicker newDatePicker = base.Clone(textField) as TxDatePicker;
            newDatePicker.FieldType = CustomFieldType.DatePicker;
            // The clone gets its own popup and handlers rather than sharing the source's visual
            // elements.
            newDatePicker.CreateVisualElements();
            newDatePicker.AttachEventHandlers();

            return newDatePicker;
        }

        public void SetFormat()
        {
            DateField dateField = new DateField { Format = this.TextFormat };

            // A cancelled dialog leaves both the format and the shown text unchanged.
            if ((dateField as FieldAdapter).ShowDialog() != DialogResult.OK)
            {
                return;
            }

            this.TextFormat = dateField.Format;

            // With no date set the placeholder stays and only the stored format changes.
            if (!this.date.HasValue) return;

            string textFormat = string.IsNullOrEmpty(dateField.Format) ? "d" : dateField.Format;
            // Formats with the en-CA culture, unlike the Date setter, which uses the current
            // culture.
            this.TextField.Text = string.Format(new CultureInfo("en-CA"), "{0:" + textFormat + "}", this.date);
        }

        private void AttachEventHandlers()
        {
            this.TextControlManager.InnerTextControl.TextFieldDoubleClicked += mTXControl_TextFieldDoubleClicked;
            this.TextControlManager.InnerTextControl.VScroll += InnerTextControl_VScroll;
            this.TextControlManager.InnerTextControl.PreviewGotKeyboardFocus += InnerTextControl_PreviewGotKeyboardFocus;
            this.TextControlManager.InnerTextControl.Unloaded += InnerTextControl_Unloaded;
        }

        private void mTXControl_TextFieldDoubleClicked(object sender, TextFieldEventArgs e)
        {
            // Every instance listens on the same text control, so events for other fields and view
            // mode are ignored.
            if (e.TextField.ID != this.ID || this.TextControlManager.EditMode == SolnoVel.EditMode.View) return;

            // Preloaded while the popup is still closed, so SelectedDateChanged does not write
            // Date back.
            datePicker.SelectedDate = this.date;

            this.popup.IsOpen = true;
            datePicker.Focus();

            this.TextControlManager.InnerTextControl.InputPosition = new InputPosition(this.TextField.Start);
        }

        private void InnerTextControl_VScroll(object sender, EventArgs e)
        {
            if (this.popup.IsOpen) this.popup.IsOpen = false;
        }

        private void InnerTextControl_PreviewGotKeyboardFocus(object sender,
            System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.popup.IsOpen) this.popup.IsOpen = false;
        }

        private void InnerTextControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.popup.IsOpen) this.popup.IsOpen = false;
        }


        /// <summary>
        /// Writes textfield to XmlDocument
        /// </summary>
        /// <param name="document"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override bool AddXmlElement(XmlDocument document, XmlElement parent)
        {
            XmlElement node = base.SaveToXml(document, parent);

            var element = document.CreateElement("IsActive");
            element.InnerText = "False";
            node.AppendChild(element);

            element = document.CreateElement("Date");
            // A null date formats to an empty string; on load that fails TryParse and the date
            // stays null.
            element.InnerText = string.Format("{0:yyy-MM-dd}", this.date);
            node.AppendChild(element);

            if (document.DocumentElement != null)
            {
                parent.AppendChild(node);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads parameters from XmlDocument
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected override bool PopulateParameters(XmlElement node)
        {
            base.LoadFromXml(node);

            var element = (XmlElement)node.SelectSingleNode("Date");

            if (element != null)
            {
                DateTime tempDate;
                // A Date element that exists but does not parse leaves the date null, with no
                // fallback to the field text.
                if (DateTime.TryParse(element.InnerText, out tempDate)) this.date = tempDate;
            }
            else
            {
                DateTime tempDate;
                // Templates without a Date element get the date from the shown text, and the
                // placeholder text does not parse.
                if (DateTime.TryParse(this.TextField.Text, out tempDate)) this.date = tempDate;
            }

            return true;
        }


        #endregion
    }
}
