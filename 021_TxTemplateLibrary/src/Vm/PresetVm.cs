/*
 * Plain bindable record of a preset list's id, name, type and linked cases text.
 */
using Veldenia.Models.AbstractLayer;

namespace TxTemplateLibrary.Vm
{
    public class PresetVm : AbstractEntity
    {
        public int Id { get; set; }
        public string PresetListName { get; set; }
        public string PresetListType { get; set; }
        public string LinkToCases { get; set; }
    }
}
