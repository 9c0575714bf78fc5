/*
 * Data record for an editor preset: its id, name, description, status byte and PresetListId, plus
 * its original name and a Renamed flag.
 */
namespace TextEditorPlus
{
    public class TxEditorPreset
    {
        public string TxPresetOriginalName
        { get; set; }

        public bool Renamed { get; set; }
        public int TxPresetId { get; set; }
        public byte Status { get; set; }
        public string TxPresetName { get; set; }
        public string TxDescription { get; set; }
        public int PresetListId { get; set; }
    }
}
