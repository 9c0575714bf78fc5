/*
 * Names six integrated dropdown tables, Province through Resources, as enum values.
 */
namespace TextEditorPlus;

public enum IntegratedDropdownTables
{
    Province,
    City,
    Activity,
    Product,
    InjuryCodes,
    Resources
}
