/*
 * Offers only the templates whose delivery type matches. The SelectedTemplate callback sets
 * NoErrors, so OK is enabled once a template is selected, and OK copies the selection to Result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;
using Veldenia.Models;

namespace DaltaVel.Dialogs
{
    /// <summary>
    /// Picks one of the given templates that has a body for the delivery type; OK is enabled once
    /// one is chosen.
    /// </summary>
    public partial class SelectTemplateDialog
    {
        /// <summary>
        /// Selecting a template sets NoErrors true; clearing the selection sets it false again.
        /// </summary>
        public static readonly DependencyProperty SelectedTemplateProperty = DependencyProperty.Register(nameof(SelectedTemplate), typeof(EM_Template), typeof(SelectTemplateDialog),
            new PropertyMetadata((d, e) => ((SelectTemplateDialog)d).NoErrors = e.NewValue != null));

        public SelectTemplateDialog(IEnumerable<EM_Template> templates, DeliveryType deliveryType)
        {
            // The list is filtered by EnumDeliveryType only; the body is not checked.
            Templates = templates.Where(t => t.EnumDeliveryType == deliveryType).ToList();
            InitializeComponent();
            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
            // This is set after InitializeComponent, so OK starts disabled until a selection
            // changes.
            NoErrors = false;
        }

        public IList<EM_Template> Templates { get; }

        public EM_Template Result { get; private set; }

        public EM_Template SelectedTemplate
        {
            get => (EM_Template)GetValue(SelectedTemplateProperty);
            set => SetValue(SelectedTemplateProperty, value);
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Result stays null when the dialog is cancelled.
            Result = SelectedTemplate;
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter) => DialogResult = false;
    }
}
