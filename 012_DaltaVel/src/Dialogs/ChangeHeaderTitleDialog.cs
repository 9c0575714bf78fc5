/*
 * A modal dialog for renaming a header. The caller passes the current title. The user edits it
 * through the bound HeaderTitle property, and on save the edited text is copied into Result.
 */
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;

namespace DaltaVel.Dialogs
{
    public partial class ChangeHeaderTitleDialog : AbstractDialog
    {
        public string Result { get; private set; }

        public ChangeHeaderTitleDialog(string name)
        {
            // The button captions are set after InitializeComponent so they apply to the command
            // objects the base dialog has already set up.
            InitializeComponent();

            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
            // Seeding the dependency property puts the current name into the edit box when the
            // dialog opens.
            HeaderTitle = name;
        }

        private void ChangeHeaderTitleDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            HeaderEditBox.Focus();
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Result is set only here, so it stays null when the dialog is cancelled.
            Result = HeaderTitle;
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            DialogResult = false;
        }

        public string HeaderTitle
        {
            get => (string)GetValue(HeaderTitleProperty);
            set => SetValue(HeaderTitleProperty, value);
        }

        /// <summary>
        /// There is no metadata, so the default is null until the constructor assigns the passed
        /// name.
        /// </summary>
        public static readonly DependencyProperty HeaderTitleProperty =
            DependencyProperty.Register("HeaderTitle", typeof(string), typeof(ChangeHeaderTitleDialog), null);
    }
}
