/*
 * Login window that checks a user name and password against the users of the selected database. A
 * property callback keeps Common.SelectedDbDescription in step with the chosen total name. The
 * inherited Save command, renamed Ok, runs OnSave, which opens that database, looks for an active
 * matching user and closes the dialog with a true result, while Cancel closes it with false.
 */
using System;
using System.Linq;
using System.Windows;
using SolnoVel.Dialogs.AbstractLayer;
using Encrypter;
using TextEditorPlus;

namespace SolnoVel.Dialogs;

/// <summary>
/// Interaction logic for LoginDialog.xaml
/// </summary>
public partial class LoginDialog : AbstractDialog
{
    #region Dependency properties

    public static readonly DependencyProperty UserNameProperty =
        DependencyProperty.Register("UserName", typeof(string), typeof(LoginDialog), null);

    public string UserName
    {
        set => SetValue(UserNameProperty, value);
        get => (string)GetValue(UserNameProperty);
    }

    public static readonly DependencyProperty PwdProperty =
        DependencyProperty.Register("Pwd", typeof(string), typeof(LoginDialog), null);

    public string Pwd
    {
        get => (string)GetValue(PwdProperty);
        set => SetValue(PwdProperty, value);
    }

    public static readonly DependencyProperty SelectedTotalNameProperty =
        DependencyProperty.Register("SelectedTotalName", typeof(string), typeof(LoginDialog), new PropertyMetadata((d, e) =>
        {
            // First throws when no description has this total name; the callback also runs for the
            // constructor's assignment whenever that changes the value.
            Common.SelectedDbDescription = Common.DbDescriptions.First(item => item.TotalName == e.NewValue as string);
        }));

    public string SelectedTotalName
    {
        get => (string)GetValue(SelectedTotalNameProperty);
        set => SetValue(SelectedTotalNameProperty, value);
    }

    #endregion

    public LoginDialog()
    {
        InitializeComponent();
        SaveCommand.Name = "Ok";
        DiscardCommand.Name = "Cancel";
        UserName = Settings.UserName;
        SelectedTotalName = Common.SelectedDbDescription.TotalName;
    }

    protected override void OnSave(object commandParameter, DialogState currentState)
    {
        Veldenia.Models.User? user = null;
        try
        {
            using var db = Veldenia.Models.UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName);
            StringEncrypter encrypter = new StringEncrypter();
            // ToList loads the rows matching the name and status 1 first, so the password check
            // then runs in memory on each candidate.
            user = db.Users.Where(item => item.UserName == UserName && item.Status == 1).ToList().FirstOrDefault(item =>
                encrypter.ValidatePassword(Pwd, item.Password));
        }
        catch (Exception e)
        {
            Common.ShowError(e.Message);
            return;
        }

        if (user == null)
        {
            Common.ShowError("Invalid user name or password!");
            return;
        }

        Settings.UserName = user.UserName;

        // Setting DialogResult closes the window; after an error or an unknown user it stays open
        // for another try.
        DialogResult = true;
    }

    protected override void OnDiscard(object commandParameter)
    {
        DialogResult = false;
    }
}
