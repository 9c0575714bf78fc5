/*
 * Names the three running modes: standalone, editing a template, viewing one.
 */
namespace TextEditorPlus;

public enum RunningModeType
{
    Standalone,
    EditTemplate,
    ViewTemplate
}
