/*
 * A password prompt whose OK is enabled through NoErrors once the box holds any text; OK stores
 * the password in Result.
 */
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;

namespace DaltaVel.Dialogs
{
    /// <summary>
    /// Asks for the password that protects the PDF attachments; OK needs a non-empty password.
    /// </summary>
    public partial class GetPasswordDialog
    {
        public GetPasswordDialog()
        {
            InitializeComponent();
            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
            // OK starts disabled until a password is typed.
            NoErrors = false;
            Loaded += (s, e) => PasswordBox.Focus();
        }

        public string Result { get; private set; }

        /// <summary>
        /// Any character, a space included, enables OK.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e) => NoErrors = PasswordBox.Password.Length > 0;

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Result stays null when the dialog is cancelled.
            Result = PasswordBox.Password;
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter) => DialogResult = false;
    }
}
