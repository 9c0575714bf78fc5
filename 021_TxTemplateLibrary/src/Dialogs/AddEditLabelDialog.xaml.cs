/*
 * Backs a modal dialog for adding or renaming a label. The constructor fills bindable properties
 * from an optional label and the list of existing names. The Save and Discard overrides close the
 * dialog with a true or false result, so the caller reads LabelName after ShowDialog returns true.
 */
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Validation.Management;
using System.Collections.Generic;
using System.Windows;

namespace TxTemplateLibrary.Dialogs
{
    /// <summary>
    ///     Interaction logic for AddEditLabelDialog.xaml
    /// </summary>
    public partial class AddEditLabelDialog
    {
        public static readonly DependencyProperty LabelNameProperty =
            DependencyProperty.Register("LabelName", typeof(string), typeof(AddEditLabelDialog), null);

        public static readonly DependencyProperty OriginalNameProperty =
            DependencyProperty.Register("OriginalName", typeof(string), typeof(AddEditLabelDialog), null);

        public static readonly DependencyProperty ListValuesProperty =
            DependencyProperty.Register("ListValues", typeof(List<string>), typeof(AddEditLabelDialog), null);

        public AddEditLabelDialog()
        {
            InitializeComponent();
        }

        public AddEditLabelDialog(ServiceReference.TxLibrary.LabelModel label, List<string> allLabels)
        {
            InitializeComponent();
            DiscardCommand.Name = "Cancel";

            // A null label selects add mode, so both names start out as null.
            Title = label != null
                ? "Edit label"
                : "Add label";
            var name = label?.Name;
            // OriginalName keeps the starting name beside the edited LabelName; in edit mode both
            // begin equal, for example "Urgent" and "Urgent".
            var original = name;

            LabelName = name;
            OriginalName = original;

            // The list reference is stored as given, not copied.
            ListValues = allLabels;
            NameEditBox.Focus();
        }

        public string LabelName
        {
            get { return (string)GetValue(LabelNameProperty); }
            set { SetValue(LabelNameProperty, value); }
        }

        public string OriginalName
        {
            get { return (string)GetValue(OriginalNameProperty); }
            set { SetValue(OriginalNameProperty, value); }
        }

        public List<string> ListValues
        {
            get { return (List<string>)GetValue(ListValuesProperty); }
            set { SetValue(ListValuesProperty, value); }
        }

        #region Overrides

        /// <summary>
        /// Validation for the dialog's group runs first; while errors remain, DialogResult is left
        /// unset and the window stays open.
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
