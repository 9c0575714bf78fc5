/*
 * Bindable template source holding an id, a name, raw file unit bytes and a FileUnit list that is
 * created once and has no setter.
 */
using FileTransfer;
using System.Collections.Generic;
using Veldenia.Models.AbstractLayer;

namespace TxTemplateLibrary.Vm
{
    public class TxTemplateSourceVm : AbstractEntity
    {
        public int Id { get; set; }
        public string TemplateName { get; set; }
        public byte[] FileUnitBytes { get; set; }

        public List<FileUnit> SourceFiles { get; } = new List<FileUnit>();
        private bool _isSelected;

        /// <summary>
        /// Raises the change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
