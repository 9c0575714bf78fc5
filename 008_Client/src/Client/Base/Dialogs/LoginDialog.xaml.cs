using System.Collections.Generic;
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.Resources;
using Module = Client.Base.ConfigurationModel.Module;

namespace Client.Base.Dialogs
{
    /// <summary>
    /// Asks for user, password and server; a successful login fills CommonData.User and
    /// AvailableModules, then checks for a new version. Exit leaves CommonData.User null.
    /// </summary>
    public partial class LoginDialog : AbstractDialog
    {
        private readonly IEnumerable<Module> _modules;

        public LoginDialog(string appId, IEnumerable<Module> modules)
        {
            InitializeComponent();
            _modules = modules;
            Title = appId;
            SaveCommand.Name = "Log in";
            DiscardCommand.Name = "Exit";
            ServerComboBox.SelectedItem = CommonData.SelectedDbDescription;
            LoginBox.Focus();
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            CommonData.SelectedDbDescription = ServerComboBox.SelectedItem as DbDescription ?? CommonData.SelectedDbDescription;
            var exception = CommonData.SetUser(LoginBox.Text, PwdBox.Password, _modules, out var badUserPassword);
            if (exception != null)
            {
                CommonData.ErrorMessage(exception, 5);
                return;
            }

            if (CommonData.User == null)
            {
                CommonData.ErrorMessage(badUserPassword ? "Invalid user name or password!" : $"You don't have permission to access {Title}.", "Access denied");
                return;
            }

            CommonData.CheckNewVersion();
            Close();
        }
    }
}
