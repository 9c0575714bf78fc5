/*
 * Holds one editor preset's name, description and byte status, tied by PresetListID to a preset
 * list.
 */
namespace Veldenia.Models
{
    public class TxEditorPreset
    {
        public decimal TxPresetID { get; set; }
        public byte Status { get; set; }
        public string TxPresetName { get; set; }
        public string TxDescription { get; set; }
        public decimal PresetListID { get; set; }
    }
}
