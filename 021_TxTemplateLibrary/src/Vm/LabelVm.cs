/*
 * Bindable label entry with an id, a name and a selection flag that raises a change notification
 * on every assignment, even an unchanged one.
 */
using Veldenia.Models.AbstractLayer;

namespace TxTemplateLibrary.Vm
{
    public class LabelVm : AbstractEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }

        private bool _isSelected;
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
