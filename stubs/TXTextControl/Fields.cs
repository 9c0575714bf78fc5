// Stand-in for TX Text Control (commercial, not served): text fields and application (Word) fields.
using System;
using System.Collections.Generic;

namespace TXTextControl
{
    [Flags]
    public enum TextFieldType { TextField = 1, ApplicationField = 2, PageNumberField = 4, HypertextLink = 8, DocumentLink = 16, All = 31 }

    public enum TextFieldPosition { InsideTextField, OutsideTextField, InsideNextTextField, After }

    /// <summary>A marked range of the document with its own text.</summary>
    public class TextField
    {
        public TextField() { }
        public TextField(string text) { Text = text; }
        public string Text { get; set; } = string.Empty;
        public int ID { get; set; }
        public string Name { get; set; }
        public int Start { get; set; }
        public int Length => Text?.Length ?? 0;
        public System.Drawing.Rectangle Bounds { get; set; }
        public HighlightMode HighlightMode { get; set; }
        public bool Editable { get; set; } = true;
        public bool Deleteable { get; set; } = true;
        public bool DoubledInputPosition { get; set; }
        public void ScrollTo() { }
    }

    /// <summary>A field in Word's format: a type name and its parameters.</summary>
    public class ApplicationField : TextField
    {
        public ApplicationField() { }
        public ApplicationField(ApplicationFieldFormat format, string typeName, string text, string[] parameters)
            : base(text)
        {
            TypeName = typeName;
            Parameters = parameters;
        }
        public string TypeName { get; set; }
        public string[] Parameters { get; set; } = new string[0];
    }

    public class TextFieldCollection : ItemCollection<TextField>
    {
        private int nextId = 1;
        public override bool Add(TextField item)
        {
            if (item.ID == 0) item.ID = nextId++;
            return base.Add(item);
        }
        public bool Add(TextField item, TextFieldPosition position) => Add(item);

        /// <summary>The fields of the given kinds in a text part; the current one is the field holding the position.</summary>
        internal static TextFieldCollection Of(IFormattedText part, TextFieldType types, int position)
        {
            var result = new TextFieldCollection();
            var fields = new List<TextField>();
            if ((types & TextFieldType.TextField) != 0) foreach (TextField field in part.TextFields) fields.Add(field);
            if ((types & TextFieldType.ApplicationField) != 0) foreach (ApplicationField field in part.ApplicationFields) fields.Add(field);
            foreach (var field in fields)
            {
                result.AddItem(field);
                if (position >= field.Start && position <= field.Start + field.Length) result.Current = field;
            }
            return result;
        }
    }

    public class ApplicationFieldCollection : ItemCollection<ApplicationField>
    {
        public bool Add(ApplicationField item, TextFieldPosition position) => Add(item);
    }

    public class TextFieldEventArgs : EventArgs
    {
        public TextFieldEventArgs(TextField textField) { TextField = textField; }
        public TextField TextField { get; }
    }

    /// <summary>Where the caret goes: a text position, and how it stands to a field there.</summary>
    public class InputPosition
    {
        public InputPosition(int textPosition) : this(textPosition, TextFieldPosition.InsideTextField) { }
        public InputPosition(int textPosition, TextFieldPosition textFieldPosition)
        {
            TextPosition = textPosition;
            TextFieldPosition = textFieldPosition;
        }
        public int TextPosition { get; }
        public TextFieldPosition TextFieldPosition { get; }
    }

    /// <summary>Answer of the field dialogs.</summary>
    public enum DialogResult { None, OK, Cancel }
}

namespace TXTextControl.DocumentServer.Fields
{
    /// <summary>Base of the adapters that read and write an application field's parameters.</summary>
    public abstract class FieldAdapter
    {
        protected FieldAdapter(ApplicationField applicationField) { ApplicationField = applicationField; }
        public ApplicationField ApplicationField { get; }
        public int ID => ApplicationField.ID;
        public int Start => ApplicationField.Start;
        public int Length => ApplicationField.Length;
        /// <summary>The stand-in has no field dialogs: nothing is changed and Cancel is answered.</summary>
        public DialogResult ShowDialog() => DialogResult.Cancel;
    }

    /// <summary>A MERGEFIELD: its first parameter is the field name.</summary>
    public class MergeField : FieldAdapter
    {
        public MergeField() : this(new ApplicationField(ApplicationFieldFormat.MSWord, "MERGEFIELD", string.Empty, new[] { string.Empty })) { }
        public MergeField(ApplicationField applicationField) : base(applicationField) { }
        public string Name
        {
            get => ApplicationField.Parameters != null && ApplicationField.Parameters.Length > 0 ? ApplicationField.Parameters[0] : null;
            set => ApplicationField.Parameters = new[] { value };
        }
        public string Text { get => ApplicationField.Text; set => ApplicationField.Text = value; }
        public string NumericFormat { get; set; }
        public string DateTimeFormat { get; set; }
    }

    /// <summary>A DATE field: its first parameter is the date format.</summary>
    public class DateField : FieldAdapter
    {
        public DateField() : this(new ApplicationField(ApplicationFieldFormat.MSWord, "DATE", DateTime.Today.ToShortDateString(), new[] { string.Empty })) { }
        public DateField(ApplicationField applicationField) : base(applicationField) { }
        public string Format
        {
            get => ApplicationField.Parameters != null && ApplicationField.Parameters.Length > 0 ? ApplicationField.Parameters[0] : null;
            set => ApplicationField.Parameters = new[] { value };
        }
        public string Text { get => ApplicationField.Text; set => ApplicationField.Text = value; }
    }
}
