/*
 * Backs a modal dialog that edits a template's name and description. The constructor copies both
 * values from the template into bindable properties, and the caller reads them back once
 * ShowDialog returns true. Save closes the dialog only when validation finds no errors, and
 * Discard always closes it with false.
 */
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Validation.Management;
using System.Windows;

namespace TxTemplateLibrary.Dialogs
{
    /// <summary>
    ///     Interaction logic for EditTemplateDialog.xaml
    /// </summary>
    public partial class EditTemplateDialog
    {
        public static readonly DependencyProperty TemplateNameProperty =
            DependencyProperty.Register("TemplateName", typeof(string), typeof(EditTemplateDialog), null);

        public static readonly DependencyProperty TemplateDescriptionProperty =
            DependencyProperty.Register("TemplateDescription", typeof(string), typeof(EditTemplateDialog), null);

        public EditTemplateDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The template must not be null, since its members are read directly.
        /// </summary>
        public EditTemplateDialog(ServiceReference.TxLibrary.TxTemplateModel template)
        {
            InitializeComponent();
            DiscardCommand.Name = "Cancel";

            TemplateName = template.Name;
            TemplateDescription = template.Description;
            // Focus goes to the description box, not the name box.
            DescriptionEditBox.Focus();
        }

        public string TemplateName
        {
            get { return (string)GetValue(TemplateNameProperty); }
            set { SetValue(TemplateNameProperty, value); }
        }

        public string TemplateDescription
        {
            get { return (string)GetValue(TemplateDescriptionProperty); }
            set { SetValue(TemplateDescriptionProperty, value); }
        }

        #region Overrides

        /// <summary>
        /// Without NoErrors the result stays unset, so the dialog remains open for corrections.
        /// </summary>
        protected override void OnSave(object commandParameter, AbstractDialog.DialogState currentState)
        {
            ValidationManager.ValidateAll(ValidationGroup);

            if (NoErrors)
                DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            DialogResult = false;
        }

        #endregion
    }
}
