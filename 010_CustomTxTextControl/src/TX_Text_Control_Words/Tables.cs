/*
 * Sets the enabled and checked states of the table Insert, Delete, Select, Split and Formulas
 * submenus from the table that Tables.GetItem() returns for the editor. Each handler takes its
 * submenu from DoWorkEventArgs.Argument, keeps it in a property and looks up its child items by
 * header text from TxTextCommandSet's header tables. When no table is found, the items that need
 * one are disabled. The handlers share no state apart from the editor, so they can run in any
 * order.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using CustomTxTextControl;
using CustomTxTextControl.CommandSets.AbstractLayer;
using TXTextControl;
using TXTextControl.WPF;

namespace TX_Text_Control_Words
{
    /// <summary>
    /// This class defines an implementation layer for commands relating to Table related events
    /// </summary>
    public class Tables
    {
        /// <summary>
        /// Represents the rich text editor
        /// </summary>
        public TextControl TextControl { get; private set; }

        /// <summary>
        /// Each of these holds the submenu last passed to its handler. The automatic-calculation
        /// item is the only child item kept as a property; every other child is a local that is
        /// looked up again on each opening.
        /// </summary>
        internal MenuItem mnuTable_Insert { get; private set; }
        internal MenuItem mnuTable_Delete { get; private set; }
        internal MenuItem mnuTable_Select { get; private set; }
        internal MenuItem mnuTable_Split { get; private set; }
        internal MenuItem mnuTable_Formulas { get; private set; }
        internal MenuItem mnuTable_Formulas_AutomaticCalculation { get; private set; }

        /// <summary>
        /// Constructor for the command set implementation
        /// for Tables.
        /// </summary>
        /// <param name="textControl"></param>
        public Tables(TextControl textControl)
        {
            this.TextControl = textControl;
        }

        /// <summary>
        /// This is executed whenever the insert submenu is about to be displayed.
        /// It enables or disabled submenu options depending on what is clicked on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void MnuTable_Insert_SubmenuOpened(object sender, DoWorkEventArgs e)
        {
            // An argument that is not a MenuItem makes the handler return without changing any
            // item.
            mnuTable_Insert = e.Argument as MenuItem;

            if (mnuTable_Insert == null)
                return;

            //Table
            MenuItem mnuTable = mnuTable_Insert.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header
                    .Equals(TxTextCommandSet.TableInsertHeaders[TableInsertActions.table]));

            //Column Left
            MenuItem mnuTableColumnLeft = mnuTable_Insert.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header
                    .Equals(TxTextCommandSet.TableInsertHeaders[TableInsertActions.columnToTheLeft]));

            //Column Right
            MenuItem mnuTableColumnRight = mnuTable_Insert.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header
                    .Equals(TxTextCommandSet.TableInsertHeaders[TableInsertActions.columnToTheRight]));

            //Row Above
            MenuItem mnuTableRowAbove = mnuTable_Insert.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header
                    .Equals(TxTextCommandSet.TableInsertHeaders[TableInsertActions.rowAbove]));

            //Row Below
            MenuItem mnuTableRowBelow = mnuTable_Insert.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header
                    .Equals(TxTextCommandSet.TableInsertHeaders[TableInsertActions.rowBelow]));


            // Inserting a new table depends only on Tables.CanAdd. That is why it is set before
            // the table check and stays in effect whether or not a table is found.
            if (mnuTable != null)
                mnuTable.IsEnabled = TextControl.Tables.CanAdd;

            // GetItem returns null when there is no current table. The column and row insert items
            // are then disabled, and the method returns early.
            Table currentTable = TextControl.Tables.GetItem();

            //if current table isn't found, then disable submenu options
            if(currentTable == null)
            {
                if (mnuTableColumnLeft != null)
                {
                    mnuTableColumnLeft.IsEnabled = false;
                }

                if (mnuTableColumnRight != null)
                {
                    mnuTableColumnRight.IsEnabled = false;
                }

                if (mnuTableRowAbove != null)
                {
                    mnuTableRowAbove.IsEnabled = false;
                }

                if (mnuTableRowBelow != null)
                {
                    mnuTableRowBelow.IsEnabled = false;
                }

                return;
            }

            //Rows and columns
            if (mnuTableColumnLeft != null)
                mnuTableColumnLeft.IsEnabled = currentTable.Columns.CanAdd;

            if (mnuTableColumnRight != null)
                mnuTableColumnRight.IsEnabled = currentTable.Columns.CanAdd;

            if (mnuTableRowAbove != null)
                mnuTableRowAbove.IsEnabled = currentTable.Rows.CanAdd;

            if (mnuTableRowBelow != null)
                mnuTableRowBelow.IsEnabled = currentTable.Rows.CanAdd;
        }

        /// <summary>
        /// This is executed whenever the delete submenu is about to be displayed.
        /// It enables or disabled submenu options depending on what is clicked on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void MnuTable_Delete_SubmenuOpened(object sender, DoWorkEventArgs e)
        {
            // The current table is read before the argument is checked, unlike the other handlers,
            // so the lookup happens even when the argument is not a MenuItem.
            Table currentTable = TextControl.Tables.GetItem();

            mnuTable_Delete = e.Argument as MenuItem;

            if (mnuTable_Delete == null)
                return;

            MenuItem mnuDeleteTable = mnuTable_Delete.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableDeleteHeaders[TableDeleteActions.table]));

            MenuItem mnuTableColumn = mnuTable_Delete.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableDeleteHeaders[TableDeleteActions.column]));

            MenuItem mnuTableRows = mnuTable_Delete.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableDeleteHeaders[TableDeleteActions.rows]));

            MenuItem mnuTableCells = mnuTable_Delete.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableDeleteHeaders[TableDeleteActions.cells]));

            // The Cells item has its own nested submenu. The null-conditional chain makes both
            // nested lookups give null instead of throwing when no Cells item is found.
            MenuItem mnuTableCellsEntireRow = mnuTableCells?.Items
                ?.OfType<MenuItem>()
                ?.FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableDeleteHeaders[TableDeleteActions.entireRow]));

            MenuItem mnuTableCellsEntireColumn = mnuTableCells?.Items
                ?.OfType<MenuItem>()
                ?.FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableDeleteHeaders[TableDeleteActions.entireColumn]));

            //if current table isn't found, then disable submenu options
            if (currentTable == null)
            {
                if (mnuDeleteTable != null)
                {
                    mnuDeleteTable.IsEnabled = false;
                }

                if (mnuTableColumn != null)
                {
                    mnuTableColumn.IsEnabled = false;
                }

                if (mnuTableRows != null)
                {
                    mnuTableRows.IsEnabled = false;
                }

                if (mnuTableCells != null)
                {
                    mnuTableCells.IsEnabled = false;
                }

                return;
            }

            // Deleting the whole table is gated on the same Columns.CanRemove value that the
            // column delete item uses.
            if (mnuDeleteTable != null)
                mnuDeleteTable.IsEnabled = currentTable.Columns.CanRemove;

            if (mnuTableColumn != null)
                mnuTableColumn.IsEnabled = currentTable.Columns.CanRemove;

            if (mnuTableRows != null)
                mnuTableRows.IsEnabled = currentTable.Rows.CanRemove;

            // The nested items are updated only when the Cells parent exists. Deleting cells with
            // the entire row follows Rows.CanRemove, and deleting cells with the entire column
            // follows Columns.CanRemove.
            if (mnuTableCells != null)
            {
                mnuTableCells.IsEnabled = currentTable.Cells.CanRemove;

                if (mnuTableCellsEntireRow != null)
                    mnuTableCellsEntireRow.IsEnabled = currentTable.Rows.CanRemove;

                if (mnuTableCellsEntireColumn != null)
                    mnuTableCellsEntireColumn.IsEnabled = currentTable.Columns.CanRemove;
            }
        }

        /// <summary>
        /// This is executed whenever the select submenu is about to be displayed.
        /// It enables or disabled submenu options depending on what is clicked on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void MnuTable_Select_SubmenuOpened(object sender, DoWorkEventArgs e)
        {
            mnuTable_Select = e.Argument as MenuItem;

            if (mnuTable_Select == null)
                return;

            MenuItem mnuSelectTable = mnuTable_Select.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableSelectHeaders[TableSelectActions.table]));

            MenuItem mnuSelectTableRow = mnuTable_Select.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableSelectHeaders[TableSelectActions.row]));

            MenuItem mnuSelectTableColumn = mnuTable_Select.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableSelectHeaders[TableSelectActions.column]));

            MenuItem mnuSelectTableCell = mnuTable_Select.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableSelectHeaders[TableSelectActions.cell]));

            // The locals start as null, so every select item is disabled when no table is found.
            // The row, column and cell are queried only inside a table.
            Table currentTable = null;
            TableRow currentRow = null;
            TableColumn currentColumn = null;
            TableCell currentCell = null;

            currentTable = TextControl.Tables.GetItem();

            if(currentTable != null)
            {
                 currentRow = currentTable.Rows.GetItem();
                 currentColumn = currentTable.Columns.GetItem();
                 currentCell = currentTable.Cells.GetItem();
            }

            // Each item is enabled exactly when its own object was found. For example, inside a
            // table where the row lookup gives null, the table item is enabled and the row item is
            // not.
            if (mnuSelectTable != null)
                mnuSelectTable.IsEnabled = currentTable != null;

            if (mnuSelectTableRow != null)
                mnuSelectTableRow.IsEnabled = currentRow != null;

            if (mnuSelectTableColumn != null)
                mnuSelectTableColumn.IsEnabled = currentColumn != null;

            if (mnuSelectTableCell != null)
                mnuSelectTableCell.IsEnabled = currentCell != null;
        }

        /// <summary>
        /// This is executed whenever the split submenu is about to be displayed.
        /// It enables or disabled submenu options depending on what is clicked on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void MnuTable_Split_SubmenuOpened(object sender, DoWorkEventArgs e)
        {
            mnuTable_Split = e.Argument as MenuItem;

            if (mnuTable_Split == null)
                return;

            MenuItem mnuSplitAbove = mnuTable_Split.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableSplitHeaders[TableSplitActions.above]));

            MenuItem mnuSplitBelow = mnuTable_Split.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.TableSplitHeaders[TableSplitActions.below]));

            // Both split items depend only on whether a current table exists. GetItem is called
            // once for each item.
            if (mnuSplitAbove != null)
                mnuSplitAbove.IsEnabled = TextControl.Tables.GetItem() != null;

            if (mnuSplitBelow != null)
                mnuSplitBelow.IsEnabled = TextControl.Tables.GetItem() != null;
        }

        /// <summary>
        /// This is executed whenever the formulas submenu is about to be displayed.
        /// It enables or disabled submenu options depending on what is clicked on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void MnuTable_Formulas_SubmenuOpened(object sender, DoWorkEventArgs e)
        {
            mnuTable_Formulas = e.Argument as MenuItem;

            if (mnuTable_Formulas == null)
                return;

            MenuItem mnuFormulasA1Style = mnuTable_Formulas.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(
            TxTextCommandSet.TableFormulaHeaders[TableFormulaActions.a1Style]));

            MenuItem mnuFormulas1C1Style = mnuTable_Formulas.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(
            TxTextCommandSet.TableFormulaHeaders[TableFormulaActions.r1C1Style]));

            MenuItem mnuFormulasEditFormula = mnuTable_Formulas.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(
            TxTextCommandSet.TableFormulaHeaders[TableFormulaActions.editFormula]));

            // Unlike the other formula items, this one is stored in a property, so it stays
            // reachable after the handler returns.
            mnuTable_Formulas_AutomaticCalculation = mnuTable_Formulas.Items.OfType<MenuItem>()
                .FirstOrDefault(item => item.Header.Equals(
           TxTextCommandSet.TableFormulaHeaders[TableFormulaActions.automaticCalculation]));

            // A LicenseLevelException is caught and ignored. Items updated before the throw keep
            // their new state, and the rest keep whatever state they had before, in the order A1,
            // R1C1, edit formula, automatic calculation.
            try
            {
                // A1 and R1C1 are compared against the same FormulaReferenceStyle value, so at
                // most one of the two is checked.
                if (mnuFormulasA1Style != null)
                    mnuFormulasA1Style.IsChecked = TextControl.FormulaReferenceStyle == FormulaReferenceStyle.A1;

                if (mnuFormulas1C1Style != null)
                    mnuFormulas1C1Style.IsChecked = TextControl.FormulaReferenceStyle == FormulaReferenceStyle.R1C1;

                // Editing a formula needs a current table. Outside a table the item is disabled,
                // while the reference-style checks are still updated.
                if (mnuFormulasEditFormula != null)
                    mnuFormulasEditFormula.IsEnabled = TextControl.Tables.GetItem() != null;

                if (mnuTable_Formulas_AutomaticCalculation != null)
                    mnuTable_Formulas_AutomaticCalculation.IsChecked = TextControl.IsFormulaCalculationEnabled;
            }
            catch (LicenseLevelException)
            {
            }
        }
    }
}
