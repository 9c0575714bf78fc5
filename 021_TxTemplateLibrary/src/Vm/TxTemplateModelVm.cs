/*
 * Wraps a service template model for binding: the read-only properties forward to the backend, and
 * LabelsInfo joins the label names alphabetically. Changing IsSelected raises a notification and
 * recomputes the owning view model's IsSelectedTemplate from all of its templates.
 */
using System;
using System.Linq;
using TxTemplateLibrary.ServiceReference.TxLibrary;
using Veldenia.Models.AbstractLayer;

namespace TxTemplateLibrary.Vm
{
    public class TxTemplateModelVm : AbstractEntity
    {
        private bool _isSelected;
        private readonly ViewModels.TemplatesViewModel _vm;

        public TxTemplateModel Backend { get; }

        public TxTemplateModelVm(ViewModels.TemplatesViewModel vm, TxTemplateModel backend)
        {
            _vm = vm;
            Backend = backend;
        }

        public int Id => Backend.Id;
        public string Name => Backend.Name;
        public DateTime Modified => Backend.Modified;
        public string Description => Backend.Description;
        public LabelModel[] Labels => Backend.Labels;

        /// <summary>
        /// Labels "Work" and "Admin" give "Admin, Work".
        /// </summary>
        public string LabelsInfo => string.Join(", ", Backend.Labels.OrderBy(l => l.Name).Select(l => l.Name));

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Returning early on an unchanged value skips both the notification and the scan
                // over all templates.
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
                _vm.IsSelectedTemplate = _vm.Templates.Any(d => d.IsSelected);
            }
        }
    }
}
