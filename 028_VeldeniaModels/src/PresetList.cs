/*
 * Describes one preset list: category, name, referenced database name, type and case link, with
 * status and system flag held as bytes.
 */
namespace Veldenia.Models
{
    public class PresetList 
    {
        /// <summary>
        /// A fixed reference name exposed as a constant; nothing in this class compares against it.
        /// </summary>
        public const string EditorPresetsRef = "TxEditorPresets";
        public decimal PresetListID { get; set; }
        public string PresetListCategory { get; set; }
        public byte PresetListStatus { get; set; }
        public string PresetListName { get; set; }
        public string PresetListRefDBName { get; set; }
        public byte IsSystemPresetList { get; set; }
        public string PresetListType { get; set; }
        public string LinkToCases { get; set; }
    }//class PresetList
}
