/*
 * A dialog with no combo box creates a list, and one given a TxComboBox edits that field's list.
 * The second constructor copies the field's default text, query and typed items into the bound
 * properties. OnSave requires either query text that runs or at least one typed item. When a combo
 * box is being edited, it then writes the values back, reloading the items from the database for a
 * query list. For a new list nothing is written back, and the values stay in the dialog's
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolnoVel.Dialogs.AbstractLayer;
using TextEditorPlus;

namespace SolnoVel.Dialogs;

/// <summary>
/// Creates or edits a custom dropdown list: its default (header) text and its items, typed one
/// per line or read from the first column of a query.
/// </summary>
public partial class CustomListDialog : PelterelTextControlDialog
{
    public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(CustomListDialog), null);
    public static readonly DependencyProperty IsQueryBasedListProperty = DependencyProperty.Register("IsQueryBasedList", typeof(bool), typeof(CustomListDialog), null);
    public static readonly DependencyProperty QueryTextProperty = DependencyProperty.Register("QueryText", typeof(string), typeof(CustomListDialog), null);
    public static readonly DependencyProperty ItemsTextProperty = DependencyProperty.Register("ItemsText", typeof(string), typeof(CustomListDialog), null);

    public string DefaultText { get => (string)GetValue(DefaultTextProperty); set => SetValue(DefaultTextProperty, value); }
    public bool IsQueryBasedList { get => (bool)GetValue(IsQueryBasedListProperty); set => SetValue(IsQueryBasedListProperty, value); }
    public string QueryText { get => (string)GetValue(QueryTextProperty); set => SetValue(QueryTextProperty, value); }
    /// <summary>The typed items, one per line.</summary>
    public string ItemsText { get => (string)GetValue(ItemsTextProperty); set => SetValue(ItemsTextProperty, value); }

    /// <summary>
    /// Recomputed on every read. Example: "a\r\n  b \n\n" splits into "a", "  b ", "", "", and
    /// trimming and dropping the empty lines leaves "a" and "b".
    /// </summary>
    public IList<string> Items => (ItemsText ?? string.Empty)
        .Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
        .Select(item => item.Trim())
        .Where(item => item.Length > 0)
        .ToList();

    /// <summary>
    /// Null for a new list, in which case OnSave writes nothing back.
    /// </summary>
    private readonly TxComboBox comboBox;

    /// <summary>A dialog for a new list.</summary>
    public CustomListDialog(FrameworkElement owner, ITextControlManager textControlManager) : base(textControlManager)
    {
        InitializeComponent();
        // GetWindow finds the window that holds owner, which becomes the dialog's owner window.
        Owner = GetWindow(owner);
        SaveCommand.Name = "Ok";
        DiscardCommand.Name = "Cancel";
    }

    /// <summary>A dialog that edits the list of the given dropdown field.</summary>
    public CustomListDialog(FrameworkElement owner, TxComboBox comboBox, ITextControlManager textControlManager) : this(owner, textControlManager)
    {
        this.comboBox = comboBox;
        DefaultText = comboBox.DefaultText;
        QueryText = comboBox.QueryText;
        // A list counts as query based exactly when the field has query text; its current items
        // are then not copied into ItemsText.
        IsQueryBasedList = !string.IsNullOrEmpty(comboBox.QueryText);
        if (!IsQueryBasedList)
            ItemsText = string.Join(Environment.NewLine, comboBox.GetItemsWithoutHeader() ?? Enumerable.Empty<string>());
    }

    protected override void OnSave(object commandParameter, DialogState currentState)
    {
        if (IsQueryBasedList)
        {
            if (string.IsNullOrWhiteSpace(QueryText))
            {
                Common.ShowError("Enter the query of the list.");
                return;
            }
            // Runs the query once; on failure the error is shown and the dialog stays open.
            if (Common.LoadColumnListFromCustomQuery(TextControlManager, QueryText, Common.LoadSqlParametersFromQueryText(TextControlManager, QueryText)) == null)
                return;
        }
        else if (!Items.Any())
        {
            Common.ShowError("Enter the items of the list, one per line.");
            return;
        }

        if (comboBox != null)
        {
            comboBox.DefaultText = DefaultText;
            // A typed list gets null query text, so reopening this dialog on the field sees it as
            // typed again.
            comboBox.QueryText = IsQueryBasedList ? QueryText : null;
            // QueryText is assigned before LoadItemsFromDb is called, and typed items come from
            // the Items parse of ItemsText.
            comboBox.SetItemsWithHeader(IsQueryBasedList ? comboBox.LoadItemsFromDb() : Items);
        }
        DialogResult = true;
    }

    protected override void OnDiscard(object commandParameter)
    {
        DialogResult = false;
    }
}
