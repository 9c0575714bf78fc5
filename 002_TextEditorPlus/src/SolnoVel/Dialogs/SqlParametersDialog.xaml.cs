/*
 * The dialog's inputs are dependency properties bound by its XAML, and the constructor copies an
 * existing parameter into them. Fill items runs the query text against the selected database, with
 * the values of the @parameters it names, and puts each row's first column into Items. OnSave
 * normalizes the name, rejects integrated and duplicate names and a value that is invalid for the
 * type. It then writes everything into the edited parameter or a new one and ends the dialog with
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CustomElements.Commands;
using SolnoVel.Dialogs.AbstractLayer;
using TextEditorPlus;
using Veldenia.Models;
using Veldenia.Models.Extensions;

namespace SolnoVel.Dialogs;

/// <summary>
/// Creates or edits a SQL parameter: name, type, value, and the list of values to choose from,
/// given directly or filled by a query.
/// </summary>
public partial class SqlParametersDialog : PelterelTextControlDialog
{
    public static readonly DependencyProperty ParameterNameProperty = DependencyProperty.Register("ParameterName", typeof(string), typeof(SqlParametersDialog), null);
    /// <summary>
    /// DbType starts as "String", the same fallback SetSqlParameterValues uses for a parameter that
    /// has no type.
    /// </summary>
    public static readonly DependencyProperty DbTypeProperty = DependencyProperty.Register("DbType", typeof(string), typeof(SqlParametersDialog), new PropertyMetadata("String"));
    public static readonly DependencyProperty QueryTextProperty = DependencyProperty.Register("QueryText", typeof(string), typeof(SqlParametersDialog), null);
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(IEnumerable<string>), typeof(SqlParametersDialog), null);
    public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(string), typeof(SqlParametersDialog), null);
    public static readonly DependencyProperty DisplayedOnToolbarProperty = DependencyProperty.Register("DisplayedOnToolbar", typeof(bool), typeof(SqlParametersDialog), null);

    public string ParameterName { get => (string)GetValue(ParameterNameProperty); set => SetValue(ParameterNameProperty, value); }
    public string DbType { get => (string)GetValue(DbTypeProperty); set => SetValue(DbTypeProperty, value); }
    public string QueryText { get => (string)GetValue(QueryTextProperty); set => SetValue(QueryTextProperty, value); }
    public IEnumerable<string> Items { get => (IEnumerable<string>)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
    public string SelectedValue { get => (string)GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
    public bool DisplayedOnToolbar { get => (bool)GetValue(DisplayedOnToolbarProperty); set => SetValue(DisplayedOnToolbarProperty, value); }

    /// <summary>
    /// The type names offered in the dialog, built once per dialog from
    /// SqlParameter.IncludedDbTypes; DbType holds one of them as text.
    /// </summary>
    public IEnumerable<string> DbTypes { get; } = TextEditorPlus.SqlParameter.IncludedDbTypes.Select(item => item.ToString()).ToList();

    /// <summary>The parameter edited, or after a successful save of a new one, the parameter created.</summary>
    public TextEditorPlus.SqlParameter Parameter { get; private set; }

    /// <summary>Fills Items with the first column of the query's rows.</summary>
    public NamedModelCommand FillItemsCommand { get; } = new NamedModelCommand { Name = "Fill items" };

    public SqlParametersDialog(ITextControlManager textControlManager, TextEditorPlus.SqlParameter parameter) : base(textControlManager)
    {
        InitializeComponent();
        SaveCommand.Name = "Ok";
        DiscardCommand.Name = "Cancel";
        FillItemsCommand.Executed += (sender, e) => FillItems();
        // With null, OnSave builds a new parameter; otherwise it edits this same object in place.
        Parameter = parameter;
        if (parameter != null)
            SetSqlParameterValues(parameter);
    }

    public void SetSqlParameterValues(TextEditorPlus.SqlParameter parameter)
    {
        ParameterName = parameter.Name;
        // An empty stored type shows as "String", so saving such a parameter writes "String" back.
        DbType = string.IsNullOrEmpty(parameter.DbType) ? "String" : parameter.DbType;
        QueryText = parameter.QueryText;
        // Items holds the parameter's own list here; OnSave stores a copy made with ToList.
        Items = parameter.Items;
        SelectedValue = parameter.Value;
        DisplayedOnToolbar = parameter.DisplayedOnToolbar;
    }

    private void FillItems()
    {
        // Empty or whitespace query text runs nothing and leaves Items as it was.
        if (string.IsNullOrWhiteSpace(QueryText))
            return;
        try
        {
            // A new database context is opened for each fill and disposed when the using scope
            // ends.
            using var db = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName);
            var parameters = Common.GetSqlParameters(TextControlManager, Common.LoadSqlParametersFromQueryText(TextControlManager, QueryText), true);
            // Rows with no columns are skipped, and Convert.ToString turns a null value into an
            // empty string. Example: rows {Code:"A", Name:"x"} and {Code:"B"} give "A" and "B".
            Items = db.Database.DictionaryListSqlQuery(QueryText, parameters)
                .Where(row => row.Any())
                .Select(row => Convert.ToString(row.First().Value))
                .ToList();
        }
        catch (Exception ex)
        {
            Common.ShowError(Common.CreateErrorMessage(ex), "Custom query error");
        }
    }

    protected override void OnSave(object commandParameter, DialogState currentState)
    {
        // Example: " @Start " becomes "Start": spaces are trimmed first, then every leading @ is
        // removed, so names are stored without the @.
        var name = ParameterName?.Trim().TrimStart('@');
        if (string.IsNullOrEmpty(name))
        {
            Common.ShowError("Enter the name of the parameter.");
            return;
        }
        // Integrated names are compared with "@" put back, and user parameters by bare name. The
        // edited parameter is skipped by reference, so it may keep its own name.
        if (TextEditorPlus.SqlParameter.IntegratedParameterNames.Contains("@" + name) ||
            TextControlManager.SqlParameters.Any(item => item != Parameter && item.Name == name))
        {
            Common.ShowError($"Parameter @{name} already exists.");
            return;
        }
        // An empty value skips the type check, so a parameter can be saved with no value.
        if (!string.IsNullOrEmpty(SelectedValue) && !TextEditorPlus.SqlParameter.Validate(SelectedValue, DbType))
        {
            Common.ShowError($"\"{SelectedValue}\" is not a valid {DbType} value.");
            return;
        }

        // A new parameter is built only after every check passes; an existing one is changed field
        // by field, so other holders of it see the new values.
        var parameter = Parameter ?? new TextEditorPlus.SqlParameter();
        parameter.Name = name;
        parameter.DbType = DbType;
        parameter.Value = SelectedValue;
        // Whitespace-only query text is stored as null.
        parameter.QueryText = string.IsNullOrWhiteSpace(QueryText) ? null : QueryText;
        // A copy is stored, so later changes to the dialog's Items do not reach the parameter, and
        // null stays null.
        parameter.Items = Items?.ToList();
        parameter.DisplayedOnToolbar = DisplayedOnToolbar;
        Parameter = parameter;
        DialogResult = true;
    }

    protected override void OnDiscard(object commandParameter)
    {
        DialogResult = false;
    }
}
