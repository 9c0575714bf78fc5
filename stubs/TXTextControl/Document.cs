// Stand-in for TX Text Control (commercial, not served): selection, text parts, tables, lists, sections.
using System.Collections;
using System.Collections.Generic;

namespace TXTextControl
{
    public class ListFormat
    {
        public ListType Type { get; set; }
        public int Level { get; set; } = 1;
        public NumberFormat NumberFormat { get; set; }
    }

    public class Selection
    {
        public Selection() { }
        public Selection(int start, int length) { Start = start; Length = length; }
        public int Start { get; set; }
        public int Length { get; set; }
        public string Text { get; set; } = string.Empty;
        public ListFormat ListFormat { get; set; } = new ListFormat();
        public System.Drawing.Color ForeColor { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
    }

    /// <summary>A list of items, as TX's collections: Add, Remove, GetItem (the current item).</summary>
    public class ItemCollection<T> : IEnumerable where T : class
    {
        protected readonly List<T> Items = new List<T>();
        public int Count => Items.Count;
        /// <summary>
        /// CanAdd is always true in this stub, unlike TX Text Control, where it tells whether the
        /// current position allows an insertion.
        /// </summary>
        public bool CanAdd => true;
        public bool CanRemove => Items.Count > 0;
        public T Current { get; set; }
        public T GetItem() => Current;
        internal void AddItem(T item) => Items.Add(item);
        public virtual bool Add(T item) { Items.Add(item); return true; }
        public virtual bool Remove(T item) { if (Current == item) Current = null; return Items.Remove(item); }
        /// <summary>
        /// keepText is ignored here and only the list is emptied, unlike TX Text Control, which
        /// removes the fields from the document and keeps or drops their text by this flag.
        /// </summary>
        public void Clear(bool keepText) { Items.Clear(); Current = null; }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class TableCellFormat
    {
        public System.Drawing.Color BackColor { get; set; } = System.Drawing.Color.White;
        public System.Drawing.Color LeftBorderColor { get; set; } = System.Drawing.Color.Black;
        public System.Drawing.Color TopBorderColor { get; set; } = System.Drawing.Color.Black;
        public System.Drawing.Color RightBorderColor { get; set; } = System.Drawing.Color.Black;
        public System.Drawing.Color BottomBorderColor { get; set; } = System.Drawing.Color.Black;
        public int LeftBorderWidth { get; set; }
        public int TopBorderWidth { get; set; }
        public int RightBorderWidth { get; set; }
        public int BottomBorderWidth { get; set; }
    }

    public class TableCell
    {
        public TableCellFormat CellFormat { get; set; } = new TableCellFormat();
    }

    public class TableRow { }

    public class TableColumn { }

    public class TableRowCollection : ItemCollection<TableRow> { }

    public class TableColumnCollection : ItemCollection<TableColumn> { }

    public class TableCellCollection : ItemCollection<TableCell> { }

    public class Table
    {
        public TableRowCollection Rows { get; } = new TableRowCollection();
        public TableColumnCollection Columns { get; } = new TableColumnCollection();
        public TableCellCollection Cells { get; } = new TableCellCollection();
        /// <summary>
        /// Empty body in this stub, unlike TX Text Control, which selects the whole table.
        /// </summary>
        public void Select() { }
    }

    public class TableCollection : ItemCollection<Table> { }

    public class PageNumberField
    {
        public int StartNumber { get; set; } = 1;
        public bool Editable { get; set; }
        public bool DoubledInputPosition { get; set; }
        public HighlightMode HighlightMode { get; set; }
        public bool ShowNumberOfPages { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
    }

    public class PageNumberFieldCollection : ItemCollection<PageNumberField> { }

    /// <summary>A part of the document that holds text: the main text, a header or footer, a text frame.</summary>
    public interface IFormattedText
    {
        Selection Selection { get; set; }
        TextFieldCollection TextFields { get; }
        ApplicationFieldCollection ApplicationFields { get; }
        ImageCollection Images { get; }
        /// <summary>The fields of the given kinds; GetItem() of the result is the one at the input position.</summary>
        TextFieldCollection GetTextFields(TextFieldType types);
    }

    public class HeaderFooter : IFormattedText
    {
        public PageNumberFieldCollection PageNumberFields { get; } = new PageNumberFieldCollection();
        public Selection Selection { get; set; } = new Selection();
        public TextFieldCollection TextFields { get; } = new TextFieldCollection();
        public ApplicationFieldCollection ApplicationFields { get; } = new ApplicationFieldCollection();
        public ImageCollection Images { get; } = new ImageCollection();
        public TextFieldCollection GetTextFields(TextFieldType types) => TextFieldCollection.Of(this, types, Selection.Start);
        public bool IsActive { get; private set; }
        /// <summary>
        /// Only a flag is set here, unlike TX Text Control, which moves editing into the header or
        /// footer.
        /// </summary>
        public void Activate() => IsActive = true;
        public void Deactivate() => IsActive = false;
    }

    public class HeaderFooterCollection : ItemCollection<HeaderFooter> { }

    public class Section
    {
        public HeaderFooterCollection HeadersAndFooters { get; } = new HeaderFooterCollection();
    }

    public class SectionCollection : ItemCollection<Section>
    {
        public SectionCollection() { var first = new Section(); Add(first); Current = first; }
    }

    public class TextPartCollection : ItemCollection<IFormattedText> { }
}

namespace TXTextControl
{
    public enum ImageInsertionMode { AsCharacter, MoveWithParagraph, FixedOnPage, AboveTheText, BelowTheText }

    /// <summary>An image in the document: the picture and its scaling in percent.</summary>
    public class Image
    {
        public Image() { }
        public Image(System.Drawing.Image picture) { Picture = picture; }
        public System.Drawing.Image Picture { get; set; }
        public int ID { get; set; }
        public int VerticalScaling { get; set; } = 100;
        public int HorizontalScaling { get; set; } = 100;
        public ImageInsertionMode InsertionMode { get; set; }
        public System.Drawing.Point Location { get; set; }
        public ImageSaveMode SaveMode { get; set; }
        public System.Drawing.Size Size => Picture?.Size ?? System.Drawing.Size.Empty;
    }

    public class ImageCollection : ItemCollection<Image>
    {
        private int nextId = 1;
        /// <summary>
        /// The image is only listed with a new ID here, not placed in any document text as TX Text
        /// Control does.
        /// </summary>
        public bool Add(Image image, System.Drawing.Point location, ImageInsertionMode insertionMode)
        {
            image.ID = nextId++;
            image.Location = location;
            image.InsertionMode = insertionMode;
            return Add(image);
        }

        public Image GetItem(int id)
        {
            foreach (var image in Items) if (image.ID == id) return image;
            return null;
        }
    }
}
