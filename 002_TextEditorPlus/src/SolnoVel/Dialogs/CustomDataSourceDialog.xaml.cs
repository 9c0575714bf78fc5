/*
 * The dialog's inputs are dependency properties bound by its XAML, and the constructor copies an
 * existing query into them. The Check query command and OnSave both go through LoadColumns, which
 * reads the query's @parameters and runs it to get its column names. OnSave checks the name, the
 * text and name uniqueness, then the columns, and only then writes into the edited query or a new
 * one before ending the dialog with success. Discard ends it without touching Query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CustomElements.Commands;
using SolnoVel.Dialogs.AbstractLayer;
using TextEditorPlus;

namespace SolnoVel.Dialogs;

/// <summary>
/// Creates or edits a custom data source: a named SQL query and, optionally, the record selector
/// (value and text columns) that picks one row of it in the document.
/// </summary>
public partial class CustomDataSourceDialog : PelterelTextControlDialog
{
    /// <summary>
    /// These are registered with no metadata, so the bool defaults to false and the others to null
    /// until a query is loaded or the user types.
    /// </summary>
    public static readonly DependencyProperty QueryNameProperty = DependencyProperty.Register("QueryName", typeof(string), typeof(CustomDataSourceDialog), null);
    public static readonly DependencyProperty QueryTextProperty = DependencyProperty.Register("QueryText", typeof(string), typeof(CustomDataSourceDialog), null);
    public static readonly DependencyProperty UseRecordSelectorProperty = DependencyProperty.Register("UseRecordSelector", typeof(bool), typeof(CustomDataSourceDialog), null);
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(IEnumerable<string>), typeof(CustomDataSourceDialog), null);
    public static readonly DependencyProperty DataValueFieldProperty = DependencyProperty.Register("DataValueField", typeof(string), typeof(CustomDataSourceDialog), null);
    public static readonly DependencyProperty DataTextFieldProperty = DependencyProperty.Register("DataTextField", typeof(string), typeof(CustomDataSourceDialog), null);
    public static readonly DependencyProperty SelectorDefaultTextProperty = DependencyProperty.Register("SelectorDefaultText", typeof(string), typeof(CustomDataSourceDialog), null);

    public string QueryName { get => (string)GetValue(QueryNameProperty); set => SetValue(QueryNameProperty, value); }
    public string QueryText { get => (string)GetValue(QueryTextProperty); set => SetValue(QueryTextProperty, value); }
    public bool UseRecordSelector { get => (bool)GetValue(UseRecordSelectorProperty); set => SetValue(UseRecordSelectorProperty, value); }
    public IEnumerable<string> Columns { get => (IEnumerable<string>)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }
    public string DataValueField { get => (string)GetValue(DataValueFieldProperty); set => SetValue(DataValueFieldProperty, value); }
    public string DataTextField { get => (string)GetValue(DataTextFieldProperty); set => SetValue(DataTextFieldProperty, value); }
    public string SelectorDefaultText { get => (string)GetValue(SelectorDefaultTextProperty); set => SetValue(SelectorDefaultTextProperty, value); }

    /// <summary>The query edited, or after a successful save of a new one, the query created.</summary>
    public CustomQuery Query { get; private set; }

    /// <summary>
    /// Bound to the check button; the constructor wires its Executed event to LoadColumns so the
    /// user can see the query's columns before saving.
    /// </summary>
    public NamedModelCommand LoadColumnsCommand { get; } = new NamedModelCommand { Name = "Check query" };

    public CustomDataSourceDialog(ITextControlManager textControlManager, CustomQuery query) : base(textControlManager)
    {
        InitializeComponent();
        SaveCommand.Name = "Ok";
        DiscardCommand.Name = "Cancel";
        LoadColumnsCommand.Executed += (sender, e) => LoadColumns();
        // Query keeps the reference passed in. With null, OnSave creates a new query; otherwise
        // OnSave edits this same object in place.
        Query = query;
        if (query != null)
            SetDatasourceValues(query);
    }

    public void SetDatasourceValues(CustomQuery query)
    {
        QueryName = query.Name;
        QueryText = query.QueryText;
        // The selector box is ticked only when the query has a RecordSelector; without one the
        // three selector fields become null.
        UseRecordSelector = query.RecordSelector != null;
        DataValueField = query.RecordSelector?.DataValueField;
        DataTextField = query.RecordSelector?.DataTextField;
        SelectorDefaultText = query.RecordSelector?.DefaultText;
    }

    /// <summary>Runs the query once; null (the error already shown) when it fails.</summary>
    private IEnumerable<string> LoadColumns()
    {
        // Columns is assigned even when the load fails, so a failed check clears the column list
        // shown.
        Columns = Common.LoadColumnListFromCustomQuery(TextControlManager, QueryText, Common.LoadSqlParametersFromQueryText(TextControlManager, QueryText));
        return Columns;
    }

    protected override void OnSave(object commandParameter, DialogState currentState)
    {
        if (string.IsNullOrWhiteSpace(QueryName) || string.IsNullOrWhiteSpace(QueryText))
        {
            Common.ShowError("Enter the name and the query of the data source.");
            return;
        }
        // Names must be unique among the manager's queries; the edited query is skipped by
        // reference, so keeping its own name passes.
        if (TextControlManager.CustomQueries.Any(item => item != Query && item.Name == QueryName))
        {
            Common.ShowError($"DataSource \"{QueryName}\" already exists.");
            return;
        }
        // The query runs again on save even after Check query, so the columns checked below belong
        // to the text being saved.
        var columns = LoadColumns();
        if (columns == null)
            return;
        // Example: with columns Id and Name, a selector of Id and Name passes, but Id and Title
        // stops the save with the dialog still open.
        if (UseRecordSelector && (!columns.Contains(DataValueField) || !columns.Contains(DataTextField)))
        {
            Common.ShowError("Choose the value and text columns of the record selector from the query's columns.");
            return;
        }

        // Nothing is created or changed until every check above passes; an existing query is
        // overwritten field by field, so other holders of that reference see the new values.
        var query = Query ?? new CustomQuery(QueryText);
        query.Name = QueryName;
        query.QueryText = QueryText;
        // Unticking the selector removes it, and ticking it builds a new RecordSelector on every
        // save instead of updating the old one.
        query.RecordSelector = UseRecordSelector ? new RecordSelector(query, DataValueField, DataTextField, SelectorDefaultText) : null;
        Query = query;
        // The early returns above leave DialogResult unset, so the dialog stays open showing the
        // error.
        DialogResult = true;
    }

    protected override void OnDiscard(object commandParameter)
    {
        DialogResult = false;
    }
}
