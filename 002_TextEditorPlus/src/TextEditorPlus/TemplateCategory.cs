/*
 * A template category row as read by Common.LoadTemplateCategories from PresetList.
 */
namespace TextEditorPlus
{
    public class TemplateCategory
    {
        public int CategoryId { get; set; }

        public string CategoryName { get; set; }
    }
}
