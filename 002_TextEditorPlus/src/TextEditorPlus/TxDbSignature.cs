using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Xml;
using SolnoVel;
using TXTextControl;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Veldenia.Models;
using Veldenia.Models.Extensions;
using Image = TXTextControl.Image;

namespace TextEditorPlus
{
    /// <summary>
    /// Signature field: a text field holding the signer's name plus a linked image with ID imageId,
    /// replaced whenever the staff member picked in the popup combo box changes.
    /// </summary>
    public class TxDbSignature : CustomField
    {
        #region Constants

        public const string OriginDefaultText = "Please select signing person";
        private const string staffIdFieldName = "staff_id";
        private const string staffNameFieldName = "name";

        #endregion


        #region Variables

        private Popup popup;

        private int selectedKey;

        /// <summary>
        /// Only staff with status 1 are listed; column 2, the full name, is the ordering.
        /// </summary>
        private readonly string queryText = "SELECT staff_id, first_name + ' ' + last_name as name from Staff where status = 1 order by 2";

        /// <summary>
        /// -1 means no image has been placed yet.
        /// </summary>
        private int imageId = -1;

        #endregion

        #region Properties

        private ComboBox comboBox
        {
            get { return popup?.Child as ComboBox; }
        }

        /// <summary>
        /// Gets or sets combobox items source
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> Items
        {
            get
            {
                if (this.comboBox.ItemsSource == null) return null;
                return this.comboBox.ItemsSource.OfType<KeyValuePair<int, string>>();
            }

            set
            {
                this.comboBox.ItemsSource = value;
                // Selects the first entry, which SetItemsWithHeader makes the default-text header.
                this.comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets selected key of combobox and sets selected item by key
        /// </summary>
        public int SelectedKey
        {
            get { return this.selectedKey; }

            private set
            {
                this.selectedKey = value;
                if (this.Items == null) return;

                // A key that is not in the list gives default(KeyValuePair), key 0 with a null
                // value, rather than an exception.
                KeyValuePair<int, string> item = this.Items.FirstOrDefault(pair => pair.Key == value);

                // Assigning only on a change avoids firing SelectionChanged again.
                if (!item.Equals(this.comboBox.SelectedItem)) this.comboBox.SelectedItem = item;
            }
        }

        public string DefaultText { get; set; }

        /// <summary>
        /// Default empty signature image
        /// </summary>
        private Bitmap DefaultSignature
        {
            // Builds a new Bitmap on each read, so each use decodes the resource again.
            get
            {
                var encoder = new BmpBitmapEncoder();
                var bitmapFrame = BitmapFrame.Create(new Uri(@"pack://application:,,,/SolnoVel;component/Resources/Images/Resources/emptySignature.png", UriKind.RelativeOrAbsolute));
                encoder.Frames.Add(bitmapFrame);

                var stream = new MemoryStream();
                encoder.Save(stream);

                return new Bitmap(stream);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Loads from template
        /// </summary>
        /// <param name="textControlManager"></param>
        /// <param name="textField"></param>
        /// <param name="node"></param>
        public TxDbSignature(ITextControlManager textControlManager, TextField textField, XmlElement node) : base(textControlManager)
        {
            this.TextField = textField;
            this.AttachEventHandlers();
            this.CreateVisualElements();
            // Parameters load last, after the popup exists; imageId then comes from the template.
            this.PopulateParameters(node);
        }

        public TxDbSignature(ITextControlManager textControlManager, string defaultText) : base(textControlManager)
        {
            this.DefaultText = defaultText;

            this.TextField = new TextField
            {
                Deleteable = true,
                Editable = true,
                HighlightMode = HighlightMode.Always,
                DoubledInputPosition = true,
                ID = this.ID,
                Text = defaultText
            };

            this.FieldType = CustomFieldType.Signature;

            this.AttachEventHandlers();
            this.CreateVisualElements();

            // A new field always starts with the empty signature image beside it.
            this.AttachImage();

            this.SetPositionAfterField();
            this.TextControlManager.InnerTextControl.Focus();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Attaches empty signature image to new signature textbox
        /// </summary>
        public void AttachImage()
        {
            var image = new Image(DefaultSignature)
            {
                ID = this.imageId = this.NextID,
                SaveMode = ImageSaveMode.SaveAsData
            };

            this.TextControlManager.AddTextField(this.TextField);

            // The image goes 80 units right of the text field, level with its top.
            var position = new System.Drawing.Point(this.TextField.Bounds.Right + 80, this.TextField.Bounds.Top);

            this.TextControlManager.AddImage(image, position, ImageInsertionMode.AboveTheText);
        }

        /// <summary>
        /// Binds databse conmbobox and events
        /// </summary>
        private void AttachEventHandlers()
        {
            this.TextControlManager.InnerTextControl.TextFieldChanged += mTXControl_TextFieldChanged;
            this.TextControlManager.InnerTextControl.TextFieldLeft += mTXControl_TextFieldLeft;
            this.TextControlManager.InnerTextControl.TextFieldDoubleClicked += mTXControl_TextFieldDoubleClicked;
            this.TextControlManager.InnerTextControl.VScroll += InnerTextControl_VScroll;
            this.TextControlManager.InnerTextControl.PreviewGotKeyboardFocus += InnerTextControl_PreviewGotKeyboardFocus;
            this.TextControlManager.InnerTextControl.Unloaded += InnerTextControl_Unloaded;
        }

        /// <summary>
        /// Creates changeable elemenets - textbox and combobox
        /// </summary>
        private void CreateVisualElements()
        {
            var combobox = new ComboBox
            {
                Style = ResourceHelper.GetStyle("ComboBoxStyle"),
                DisplayMemberPath = "Value",
                SelectedValuePath = "Value"
            };

            combobox.PreviewKeyDown += (sender, e) =>
            {
                switch (e.Key)
                {
                    case Key.Return:
                    case Key.Escape:
                        SetPositionAfterField();
                        this.popup.IsOpen = false;
                        e.Handled = true;
                        break;
                }
            };

            combobox.SelectionChanged += (sender, e) =>
            {
                // Ignores selection changes made while the popup is closed, including the one from
                // setting Items.
                if (!this.popup.IsOpen || this.comboBox.SelectedItem == null) return;

                this.selectedKey = ((KeyValuePair<int, string>)this.comboBox.SelectedItem).Key;

                // Reloads the image only when the name really changes, so choosing the current
                // person again leaves it alone.
                if (this.TextField.Text != this.comboBox.SelectedValue as string)
                {
                    LoadSignature(this.selectedKey);
                    this.TextField.Text = this.comboBox.SelectedValue as string;
                }
            };

            combobox.DropDownClosed += (sender, e) =>
            {
                SetPositionAfterField();
                this.popup.IsOpen = false;
            };

            this.popup = new Popup { Style = ResourceHelper.GetStyle("PopupStyle"), Child = combobox };
        }
        public void SetItemsWithHeader(IList<KeyValuePair<int, string>> items)
        {
            if (items == null || !items.Any()) return;

            // Adds a header entry with key 0 carrying DefaultText unless the list already starts
            // with it, so repeated opens do not stack headers.
            if (items[0].Value != this.DefaultText)
                items.Insert(0, new KeyValuePair<int, string>(0, this.DefaultText));

            this.Items = items;
        }

        /// <summary>
        /// Retrieves combobox items from database
        /// </summary>
        /// <returns></returns>
        private IList<KeyValuePair<int, string>> LoadItemsFromDb()
        {
            try
            {
                using (var dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    var staffsData = dbContext.Database.DictionaryListSqlQuery(queryText).ToList();

                    // An empty result falls through and returns null, which SetItemsWithHeader
                    // treats as "no change".
                    if (staffsData.Any() && staffsData[0].Any())
                        return staffsData
                            .Select(item => new KeyValuePair<int, string>(Convert.ToInt32(item[staffIdFieldName]), item[staffNameFieldName] as string))
                            .OrderBy(item => item.Value)
                            .ToList();
                }
            }
            catch (Exception e)
            {
                // A database failure is reported to the user and gives null, so the popup keeps
                // its previous items.
                Common.ShowError("Cannot retrieve combobox items from database! " + e.Message, "Error");
            }

            return null;
        }

        /// <summary>
        /// Retrieves signature bitmap from database
        /// </summary>
        /// <param name="staffId"></param>
        private void LoadSignature(int staffId)
        {
            try
            {
                int defaultSignatureHeightPixels = PelterelTextControl.PixelsToStandardWPF(this.DefaultSignature.Height);

                Image oldImage = this.TextControlManager.GetImage(this.imageId);

                // Holds the target displayed height (height × scaling), not a scaling factor; with
                // no old image it is the default height × 100, i.e. the default image at 100%.
                double verticalScaling = oldImage == null ? (double)defaultSignatureHeightPixels * 100 : (double)oldImage.Size.Height * oldImage.VerticalScaling;

                // With no old image, the new one is centred vertically on the text field, 80 units
                // to its right.
                System.Drawing.Point signingImageLocation = oldImage == null ? new System.Drawing.Point(this.TextField.Bounds.Right + 80, this.TextField.Bounds.Top + this.TextField.Bounds.Height / 2 - defaultSignatureHeightPixels / 2) : oldImage.Location;

                // An old image placed as a character is re-added to move with its paragraph, since
                // AddImage takes a location.
                ImageInsertionMode signingImageInsertionMode = oldImage == null ? ImageInsertionMode.AboveTheText : GenerateInsertionMode(oldImage.InsertionMode);

                byte[] signature;

                using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    signature =
                        dbContext.Database.SqlQuery<byte[]>("SELECT ESignature FROM Staff WHERE staff_id = @staffId", new System.Data.SqlClient.SqlParameter("@staffId", staffId))
                            .FirstOrDefault();
                }

                Image image;

                if (signature == null || !signature.Any())
                {
                    // Scaling is chosen so the new image keeps the old displayed height, e.g.
                    // target 6000 over height 60 gives scaling 100; Convert rounds to a whole
                    // number.
                    int newScalingSize = Convert.ToInt32(verticalScaling / defaultSignatureHeightPixels);
                    image = new Image(DefaultSignature) { VerticalScaling = newScalingSize, HorizontalScaling = newScalingSize };
                }
                else
                {
                    // A null or empty ESignature uses the empty signature image instead.
                    Bitmap bitmap = new Bitmap(new MemoryStream(signature));

                    int loadedImageHeightPixels = PelterelTextControl.PixelsToStandardWPF(bitmap.Height);

                    int newScalingSize = Convert.ToInt32(verticalScaling / loadedImageHeightPixels);

                    image = new Image(bitmap) { VerticalScaling = newScalingSize, HorizontalScaling = newScalingSize };
                }

                // The old image is removed and the new one reuses its ID; a fresh ID is taken only
                // when none was found.
                if (oldImage != null) this.TextControlManager.RemoveImage(oldImage);
                else this.imageId = this.NextID;

                image.ID = imageId;
                image.SaveMode = ImageSaveMode.SaveAsData;

                this.TextControlManager.AddImage(image, signingImageLocation, signingImageInsertionMode);
            }
            catch (Exception e)
            {
                Common.ShowError("Cannot retrieve signature from database! " + e.Message, "Error");
            }
        }

        private ImageInsertionMode GenerateInsertionMode(ImageInsertionMode insertionMode)
        {
            if (insertionMode == ImageInsertionMode.AsCharacter)
                return ImageInsertionMode.MoveWithParagraph;
            return insertionMode;
        }

        private void mTXControl_TextFieldLeft(object sender, TextFieldEventArgs e)
        {
            if (this.popup.IsOpen) this.popup.IsOpen = false;
        }

        /// <summary>
        /// Handles situation when textbox is empty, after which removes this textbox from textcontrol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTXControl_TextFieldChanged(object sender, TextFieldEventArgs e)
        {
            // Clearing this field's text deletes the field itself; the event fires for any text
            // field in the control, so other fields are ignored.
            if (e.TextField.ID != this.ID) return;
            if (e.TextField.Text == "") this.TextControlManager.InnerTextControl.TextFields.Remove(e.TextField);
        }

        private void mTXControl_TextFieldDoubleClicked(object sender, TextFieldEventArgs e)
        {
            if (e.TextField.ID != this.ID || this.TextControlManager.EditMode == SolnoVel.EditMode.View) return;

            // Deferred to idle so the double-click has finished before the popup opens and takes
            // focus.
            this.comboBox.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                this.SetItemsWithHeader(this.LoadItemsFromDb());
                // Reapplies the stored key to the freshly loaded items while the popup is still
                // closed, so SelectionChanged does nothing.
                this.SelectedKey = this.selectedKey;
                this.popup.IsOpen = true;
                this.comboBox.Focus();
            }));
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

        public override CustomField Clone(TextField textField)
        {
            // Signatures are not copied: the pasted text field is removed and null is returned.
            this.TextControlManager.RemoveTextField(textField);
            return null;
        }

        /// <summary>
        /// Writes textfield to XmlDocument
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override bool AddXmlElement(XmlDocument doc, XmlElement parent)
        {
            XmlElement node = SaveToXml(doc, parent);

            var element = doc.CreateElement("Text");
            element.InnerText = this.TextField.Text;
            node.AppendChild(element);

            element = doc.CreateElement("DefaultText");
            element.InnerText = this.DefaultText;
            node.AppendChild(element);

            // ImageID is written only while the image still exists, so on load imageId stays -1
            // and the next selection creates a new image.
            if (this.TextControlManager.GetImage(this.imageId) != null)
            {
                element = doc.CreateElement("ImageID");
                element.InnerText = this.imageId.ToString();
                node.AppendChild(element);
            }


            if (doc.DocumentElement != null)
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

            var element = (XmlElement)node.SelectSingleNode("DefaultText");
            if (element != null)
                this.DefaultText = element.InnerText;

            element = (XmlElement)node.SelectSingleNode("ImageID");
            if (element != null)
                Int32.TryParse(element.InnerText, out this.imageId);

            return true;
        }

        #endregion
    }
}
