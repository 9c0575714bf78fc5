/*
 * Login window that keeps the chosen database description in step and checks the typed
 * credentials. Changing SelectedTotalName makes the matching description the current one in
 * CommonData, and the constructor seeds it from the description already selected there. Log in
 * passes the typed name and password to CommonData.SetUser. On an exception or refused access it
 * closes the expiry dialog, shows the error and stays open; it closes only on success. Exit closes
 * without setting a DialogResult.
 */
namespace UO_Recycle_Bin.Dialogs
{
    using System.Linq;
    using AbstractLayer;
    using Client.Base.Dialogs;
    using Resources;

    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog
    {
        public static readonly System.Windows.DependencyProperty SelectedTotalNameProperty = System.Windows.DependencyProperty.Register("SelectedTotalName", typeof(string), typeof(LoginDialog),
            new System.Windows.PropertyMetadata((d, e) =>
            {
                // First throws when no description has that TotalName; if two share one, the
                // earlier one wins.
                CommonData.SelectedDbDescription = CommonData.DbDescriptions.First(item => item.TotalName == e.NewValue as string);
            }));

        public string SelectedTotalName { get => (string)GetValue(SelectedTotalNameProperty); set => SetValue(SelectedTotalNameProperty, value); }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoginDialog" /> class
        /// </summary>
        public LoginDialog()
        {
            InitializeComponent();

            SaveCommand.Name = "Log in";
            DiscardCommand.Name = "Exit";

            SelectedTotalName = CommonData.SelectedDbDescription.TotalName;
            LoginBox.Focus();
        }

        #region Overrided of AbstractDialog

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            var exception = CommonData.SetUser(LoginBox.Text, PwdBox.Text);

            if (exception != null)
            {
                ExpiryDialog.CloseExpiry();
                CommonData.ErrorMessage(exception, 5);
                return;
            }

            // SetUser also returns null for a wrong name or password, so a null User is what marks
            // refused access.
            if (CommonData.User == null)
            {
                ExpiryDialog.CloseExpiry();
                CommonData.ErrorMessage("You don't have permission to access VELDENIA Recycle Bin.", "Access denied");
                return;
            }

            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }

        #endregion
    }
}
