/*
 * Plain data holder for one editor preset: its id, status, name, description, preset list id and
 * packed file bytes.
 */
namespace TxTemplateLibrary.FileWork.Model
{
    public class TxEditorPreset
    {
        public int TxPresetId { get; set; }
        public byte Status { get; set; }
        public string TxPresetName { get; set; }
        public string TxDescription { get; set; }
        public int PresetListId { get; set; }
        public byte[] FileBytes { get; set; }
    }
}
