/*
 * Names the seven kinds of custom field the code distinguishes.
 */
namespace TextEditorPlus;

public enum CustomFieldType
{
    DbText,
    DropdownList,
    DatePicker,
    Today,
    CheckBox,
    Signature,
    QueryRecordSelector
}
