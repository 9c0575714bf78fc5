using TXTextControl;
using TXTextControl.DocumentServer.Fields;
using TXTextControl.WPF;

namespace TX_Text_Control_Words
{
    /// <summary>Merge fields of one TextControl and how they are shown: as their text or as their field code.</summary>
    public class Mailings
    {
        public enum FieldDisplayMode
        {
            FieldText,
            FieldCodes
        }

        public Mailings(TextControl textControl)
        {
            TextControl = textControl;
        }

        public TextControl TextControl { get; }

        public FieldDisplayMode FieldMode { get; set; } = FieldDisplayMode.FieldText;

        /// <summary>A new merge field named text, shown as «text», in the current display mode.</summary>
        public MergeField CreateMergeField(string text)
        {
            var mergeField = new MergeField { Name = text, Text = "«" + text + "»" };
            if (FieldMode == FieldDisplayMode.FieldCodes) ShowFieldCodes(mergeField.ApplicationField);
            return mergeField;
        }

        /// <summary>Shows the field's code, e.g. { MERGEFIELD Name }; the shown text is kept in the field's Name.</summary>
        public static void ShowFieldCodes(ApplicationField field)
        {
            if (field == null || IsCode(field.Text)) return;
            field.Name = field.Text;
            field.Text = "{ " + field.TypeName + " " + string.Join(" ", field.Parameters ?? new string[0]) + " }";
        }

        /// <summary>Shows the field's text again after ShowFieldCodes.</summary>
        public static void ShowFieldText(ApplicationField field)
        {
            if (field == null || !IsCode(field.Text)) return;
            field.Text = field.Name ?? string.Empty;
        }

        private static bool IsCode(string text) => text != null && text.StartsWith("{ ") && text.EndsWith(" }");
    }
}
