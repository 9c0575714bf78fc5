/*
 * Defines the menu model for a text-editor control. Static tables map each submenu enum value to
 * its menu header text, where an underscore marks the WPF access key. A set of Visibility
 * properties raise change notifications. The default constructor fills the base command dictionary
 * with one AttachedModelCommand for each listed TxTextControlActions value. The handler and
 * binding methods act only on commands whose IsAttached is exactly true, and they return a caught
 * exception instead of throwing it. SetAttachedCommands is what sets IsAttached, so a command not
 * yet marked attached is skipped silently and the call order matters.
 */
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Data;
using System.Windows.Input;

namespace CustomTxTextControl.CommandSets.AbstractLayer
{
    /// <summary>
    /// Keys commands by TxTextControlActions through the generic base and also implements
    /// INotifyPropertyChanged, so a WPF view can bind to the Visibility properties below and follow
    /// their changes.
    /// </summary>
    public abstract class TxTextCommandSet : CustomElements.CommandSet.AbstractLayer.AbstractCommandSet<TxTextControlActions, AttachedModelCommand>, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one table is shared by every instance and every derived class. The private
        /// setter only stops the reference from being replaced; entries can still be changed
        /// through the getter, and such a change would show up everywhere.
        /// </summary>
        public static Dictionary<PermissionsActions, string> PermissionsHeaders { get; private set; } = new Dictionary<PermissionsActions, string>()
        {
            { PermissionsActions.readOnly, "_Read Only" },
            { PermissionsActions.allowCopy, "Allow _Copy" },
            { PermissionsActions.allowFormatting, "Allow _Formatting" },
            { PermissionsActions.allowFormattingStyles, "Allow Formatting _Styles" },
            { PermissionsActions.allowPrinting, "Allow _Printing" }
        };
        /// <summary>
        /// Header text for the shape-category entries under the Shape command; a lookup by a key
        /// missing from this table throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<InsertShapeActions, string> InsertShapeHeaders { get; private set; } = new Dictionary<InsertShapeActions, string>()
        {
            { InsertShapeActions.lines, "_Lines" },
            { InsertShapeActions.rectangles, "_Rectangles" },
            { InsertShapeActions.basic, "_Basic Shapes" },
            { InsertShapeActions.blockArrows, "Bl_ock Arrows" },
            { InsertShapeActions.equation, "_Equation Shapes" },
            { InsertShapeActions.flowchart, "_Flowchart" },
            { InsertShapeActions.starsBanners, "_Stars and Banners" },
            { InsertShapeActions.callouts, "_Callouts" },
            { InsertShapeActions.drawingCanvas, "_Drawing Canvas" },
        };
        /// <summary>
        /// Header text for the page-number submenu, with one entry each for plain insertion,
        /// insertion with the page total, and removal.
        /// </summary>
        public static Dictionary<InsertPageNumActions, string> InsertPageNumHeaders { get; private set; } = new Dictionary<InsertPageNumActions, string>()
        {
            { InsertPageNumActions.insert, "_Insert Page Number" },
            { InsertPageNumActions.insertWithTotal, "Insert Page Number With _Total" },
            { InsertPageNumActions.delete, "_Delete Page Numbers" },
        };
        /// <summary>
        /// AddUser and RemoveUser both read "_For a certain User…", and AddEveryone and
        /// RemoveEveryone both read "_For Everyone…". Only the enum key tells them apart, so code
        /// must never look an entry up by its text.
        /// </summary>
        public static Dictionary<InsertEditableRegionActions, string> InsertEditableRegionHeaders { get; private set; } = new Dictionary<InsertEditableRegionActions, string>()
        {
            { InsertEditableRegionActions.Add, "_Add editable Region" },
            { InsertEditableRegionActions.AddUser, "_For a certain User…" },
            { InsertEditableRegionActions.AddEveryone, "_For Everyone…" },
            { InsertEditableRegionActions.Remove, "_Remove editable Region" },
            { InsertEditableRegionActions.RemoveUser, "_For a certain User…" },
            { InsertEditableRegionActions.RemoveEveryone, "_For Everyone…" },
        };
        /// <summary>
        /// Header text for the field submenu. Entries ending in "..." lead to a further input step,
        /// while the show and highlight entries have no ellipsis.
        /// </summary>
        public static Dictionary<InsertFieldsActions, string> InsertFieldHeaders { get; private set; } = new Dictionary<InsertFieldsActions, string>()
        {
            { InsertFieldsActions.insertMergeField, "_Insert Merge Field..." },
            { InsertFieldsActions.insertSpecialField_if, "_IF..." },
            { InsertFieldsActions.insertSpecialField_inclText, "I_ncludeText..." },
            { InsertFieldsActions.insertSpecialField_date, "_Date..." },
            { InsertFieldsActions.insertSpecialField_next, "_Next" },
            { InsertFieldsActions.insertSpecialField_nextif, "Ne_xtIf..." },
            { InsertFieldsActions.highlightMergeFields, "_Highlight Merge Fields" },
            { InsertFieldsActions.showFieldCodes, "Show Field _Codes" },
            { InsertFieldsActions.showFieldText, "Show Field _Text" },
            { InsertFieldsActions.deleteField, "_Delete Field" },
        };
        /// <summary>
        /// Header text for the list-format submenu. The label itself shows the numbering scheme,
        /// for example "_1, 2, 3" for arabicNumbers with 1 as its access key.
        /// </summary>
        public static Dictionary<FormatListActions, string> FormatListHeaders { get; private set; } = new Dictionary<FormatListActions, string>()
        {
            { FormatListActions.properties, "_Properties…" },
            { FormatListActions.increaseLevel, "_Increase Level" },
            { FormatListActions.decreaseLevel, "_Decrease Level" },
            { FormatListActions.arabicNumbers, "_1, 2, 3" },
            { FormatListActions.capitalLetters, "A, _B, C" },
            { FormatListActions.letters, "a, b, _c" },
            { FormatListActions.romanNumbers, "_I, II, III, IV" },
            { FormatListActions.smallRomanNumbers, "i, ii, iii, i_v" },
            { FormatListActions.bullets, "B_ullets" }
        };
        /// <summary>
        /// Header text for the table Insert submenu; only the table entry carries an ellipsis.
        /// </summary>
        public static Dictionary<TableInsertActions, string> TableInsertHeaders { get; private set; } = new Dictionary<TableInsertActions, string>()
        {
            { TableInsertActions.table, "_Table..." },
            { TableInsertActions.columnToTheLeft, "Column to the _Left" },
            { TableInsertActions.columnToTheRight, "Column to the _Right" },
            { TableInsertActions.rowAbove, "Row _Above" },
            { TableInsertActions.rowBelow, "Row _Below" }
        };
        /// <summary>
        /// Header text for the table Delete submenu. The entries cover whole structures (table,
        /// column, rows), a cells entry with an ellipsis, and the shift and entire-row/column
        /// choices.
        /// </summary>
        public static Dictionary<TableDeleteActions, string> TableDeleteHeaders { get; private set; } = new Dictionary<TableDeleteActions, string>()
        {
            { TableDeleteActions.table, "_Table" },
            { TableDeleteActions.column, "_Column" },
            { TableDeleteActions.rows, "_Rows" },
            { TableDeleteActions.cells, "C_ells…" },
            { TableDeleteActions.shiftLeft, "Shift Cells _Left" },
            { TableDeleteActions.entireRow, "Delete Entire _Row" },
            { TableDeleteActions.entireColumn, "Delete Entire _Column" },
        };
        /// <summary>
        /// Header text for the table Select submenu, keyed by TableSelectActions.
        /// </summary>
        public static Dictionary<TableSelectActions, string> TableSelectHeaders { get; private set; } = new Dictionary<TableSelectActions, string>()
        {
            { TableSelectActions.table, "_Table" },
            { TableSelectActions.row, "_Row" },
            { TableSelectActions.column, "_Column" },
            { TableSelectActions.cell, "C_ell" },
        };
        /// <summary>
        /// Header text for the Split Table choices, which split above or below.
        /// </summary>
        public static Dictionary<TableSplitActions, string> TableSplitHeaders { get; private set; } = new Dictionary<TableSplitActions, string>()
        {
            { TableSplitActions.above, "_Above" },
            { TableSplitActions.below, "_Below" }
        };
        /// <summary>
        /// Header text for the table Formulas submenu, covering the two reference styles, formula
        /// editing and automatic calculation.
        /// </summary>
        public static Dictionary<TableFormulaActions, string> TableFormulaHeaders { get; private set; } = new Dictionary<TableFormulaActions, string>()
        {
            { TableFormulaActions.a1Style, "_A1 Reference Style" },
            { TableFormulaActions.r1C1Style, "_R1C1 Reference Style" },
            { TableFormulaActions.editFormula, "_Edit Formula..." },
            { TableFormulaActions.automaticCalculation, "Automatic _Calculation" }
        };
        #region Visibility properties
        /// <summary>
        /// Raised only through RaisePropertyChanged, which passes the property name produced by
        /// nameof in each setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Like the other Visibility backing fields, this starts at the enum's default value,
        /// Visible, until a setter changes it.
        /// </summary>
        private System.Windows.Visibility editMenuVisibility;
        /// <summary>
        /// The setter returns early when the value is unchanged, so bindings see no event for a
        /// redundant set. Its protected set means only derived classes decide whether this menu is
        /// shown.
        /// </summary>
        public System.Windows.Visibility EditMenuVisibility { get => editMenuVisibility; protected set { if (editMenuVisibility == value) { return; } editMenuVisibility = value; RaisePropertyChanged(nameof(EditMenuVisibility)); } }
        private System.Windows.Visibility insertMenuVisibility;
        /// <summary>
        /// Uses the same equality guard and protected setter as EditMenuVisibility; it controls the
        /// Insert menu.
        /// </summary>
        public System.Windows.Visibility InsertMenuVisibility { get => insertMenuVisibility; protected set { if (insertMenuVisibility == value) { return; } insertMenuVisibility = value; RaisePropertyChanged(nameof(InsertMenuVisibility)); } }
        private System.Windows.Visibility proofingMenuVisibility;
        /// <summary>
        /// Uses the same guarded pattern; a derived class changes it to show or hide the Proofing
        /// menu.
        /// </summary>
        public System.Windows.Visibility ProofingMenuVisibility { get => proofingMenuVisibility; protected set { if (proofingMenuVisibility == value) { return; } proofingMenuVisibility = value; RaisePropertyChanged(nameof(ProofingMenuVisibility)); } }
        private System.Windows.Visibility formatMenuVisibility;
        /// <summary>
        /// Uses the same guarded pattern for the Format menu.
        /// </summary>
        public System.Windows.Visibility FormatMenuVisibility { get => formatMenuVisibility; protected set { if (formatMenuVisibility == value) { return; } formatMenuVisibility = value; RaisePropertyChanged(nameof(FormatMenuVisibility)); } }
        private System.Windows.Visibility tableMenuVisibility;
        /// <summary>
        /// Uses the same guarded pattern for the Table menu.
        /// </summary>
        public System.Windows.Visibility TableMenuVisibility { get => tableMenuVisibility; protected set { if (tableMenuVisibility == value) { return; } tableMenuVisibility = value; RaisePropertyChanged(nameof(TableMenuVisibility)); } }

        private System.Windows.Visibility selectObjectsToggleButtonVisibility;
        /// <summary>
        /// Uses the protected setter like the menu properties, so the view can read this toggle
        /// button's visibility but not change it.
        /// </summary>
        public System.Windows.Visibility SelectObjectsToggleButtonVisibility { get => selectObjectsToggleButtonVisibility; protected set { if (selectObjectsToggleButtonVisibility == value) { return; } selectObjectsToggleButtonVisibility = value; RaisePropertyChanged(nameof(SelectObjectsToggleButtonVisibility)); } }

        private System.Windows.Visibility toolBarVisibility;
        /// <summary>
        /// Unlike the menu properties, this setter is public, so a view or a toggle command can
        /// change it directly. The equality guard still suppresses events for repeated values.
        /// </summary>
        public System.Windows.Visibility ToolBarVisibility { get => toolBarVisibility; set { if (toolBarVisibility == value) { return; } toolBarVisibility = value; RaisePropertyChanged(nameof(ToolBarVisibility)); } }
        private System.Windows.Visibility buttonBarVisibility;
        /// <summary>
        /// Public and guarded like ToolBarVisibility; it controls the button bar.
        /// </summary>
        public System.Windows.Visibility ButtonBarVisibility { get => buttonBarVisibility; set { if (buttonBarVisibility == value) { return; } buttonBarVisibility = value; RaisePropertyChanged(nameof(ButtonBarVisibility)); } }
        private System.Windows.Visibility horizontalRulerVisibility;
        /// <summary>
        /// Public and guarded; it controls the horizontal ruler.
        /// </summary>
        public System.Windows.Visibility HorizontalRulerVisibility { get => horizontalRulerVisibility; set { if (horizontalRulerVisibility == value) { return; } horizontalRulerVisibility = value; RaisePropertyChanged(nameof(HorizontalRulerVisibility)); } }
        private System.Windows.Visibility verticalRulerVisibility;
        /// <summary>
        /// Public and guarded; it controls the vertical ruler.
        /// </summary>
        public System.Windows.Visibility VerticalRulerVisibility { get => verticalRulerVisibility; set { if (verticalRulerVisibility == value) { return; } verticalRulerVisibility = value; RaisePropertyChanged(nameof(VerticalRulerVisibility)); } }
        private System.Windows.Visibility statusBarVisibility;
        /// <summary>
        /// Public and guarded; it controls the status bar.
        /// </summary>
        public System.Windows.Visibility StatusBarVisibility { get => statusBarVisibility; set { if (statusBarVisibility == value) { return; } statusBarVisibility = value; RaisePropertyChanged(nameof(StatusBarVisibility)); } }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a new dictionary and new command objects on each construction, so instances never
        /// share AttachedModelCommand objects. Some captions repeat, for example "_Hyperlink…" for
        /// both hyperlink and insertHyperlink; the key is what distinguishes them.
        /// formatMarginsAndPaper is created with no Name set, so its caption is whatever
        /// AttachedModelCommand gives by default.
        /// </summary>
        public TxTextCommandSet() : this(commands: new Dictionary<TxTextControlActions, AttachedModelCommand>()
        {

            {TxTextControlActions.newFile
                , new AttachedModelCommand() { Name = "_New" } },
            {TxTextControlActions.openFile
                , new AttachedModelCommand() { Name = "_Open…" } },
            {TxTextControlActions.saveFile
                , new AttachedModelCommand() { Name = "_Save" } },
            {TxTextControlActions.saveAs
                , new AttachedModelCommand() { Name = "Save _As…" } },
            {TxTextControlActions.exportFile
                , new AttachedModelCommand() { Name = "_Export…" } },
            {TxTextControlActions.pageSetup
                , new AttachedModelCommand() { Name = "Page Se_tup…" } },
            {TxTextControlActions.print
                , new AttachedModelCommand() { Name = "_Print…" } },
            {TxTextControlActions.userManagement
                , new AttachedModelCommand() { Name = "_User Management..." } },
            {TxTextControlActions.userAccess
                , new AttachedModelCommand() { Name = "_User Access…" } },
            {TxTextControlActions.undo
                , new AttachedModelCommand() { Name = "_Undo" } },
            {TxTextControlActions.redo
                , new AttachedModelCommand() { Name = "_Redo" } },
            {TxTextControlActions.cut
                , new AttachedModelCommand() { Name = "Cu_t" } },
            {TxTextControlActions.copy
                , new AttachedModelCommand() { Name = "_Copy" } },
            {TxTextControlActions.paste
                , new AttachedModelCommand() { Name = "_Paste" } },
            {TxTextControlActions.selectAll
                , new AttachedModelCommand() { Name = "Select _All" } },
            {TxTextControlActions.find
                , new AttachedModelCommand() { Name = "_Find" } },
            {TxTextControlActions.replace
                , new AttachedModelCommand() { Name = "R_eplace" } },
            {TxTextControlActions.hyperlink
                , new AttachedModelCommand() { Name = "_Hyperlink…" } },
            {TxTextControlActions.bookmark
                , new AttachedModelCommand() { Name = "_Bookmark…" } },
            {TxTextControlActions.deleteBookmarks
                , new AttachedModelCommand() { Name = "_Delete Bookmarks…" } },
            {TxTextControlActions.permissions
                , new AttachedModelCommand() { Name = "_Permissions" } },
            {TxTextControlActions.protectDocument
                , new AttachedModelCommand() { Name = "_Protect Document..." } },
            {TxTextControlActions.pageLayout
                , new AttachedModelCommand() { Name = "_Page Layout" } },
            {TxTextControlActions.draft
                , new AttachedModelCommand() { Name = "_Draft" } },
            {TxTextControlActions.headersAndFooters
                , new AttachedModelCommand() { Name = "_Headers and Footers" } },
            {TxTextControlActions.toolbar
                , new AttachedModelCommand() { Name = "_Toolbar" } },
            {TxTextControlActions.buttonBar
                , new AttachedModelCommand() { Name = "_Button Bar" } },
            {TxTextControlActions.statusBar
                , new AttachedModelCommand() { Name = "_Status Bar" } },
            {TxTextControlActions.horizontalRuler
                , new AttachedModelCommand() { Name = "H_orizontal Ruler" } },
            {TxTextControlActions.verticalRuler
                , new AttachedModelCommand() { Name = "_Vertical Ruler" } },
            {TxTextControlActions.textFrameMarkerLines
                , new AttachedModelCommand() { Name = "Text _Frame Marker Lines" } },
            {TxTextControlActions.drawingMarkerLines
                , new AttachedModelCommand() { Name = "_Drawing Marker Lines" } },
            {TxTextControlActions.bookmarkMarkers
                , new AttachedModelCommand() { Name = "Bookmark _Markers" } },
            {TxTextControlActions.zoom
                , new AttachedModelCommand() { Name = "_Zoom" } },
            {TxTextControlActions.insertFile
                , new AttachedModelCommand() { Name = "_File…" } },
            {TxTextControlActions.insertImage
                , new AttachedModelCommand() { Name = "_Image…" } },
            {TxTextControlActions.insertShapes
                , new AttachedModelCommand() { Name = "_Shape" } },
            {TxTextControlActions.insertTextFrame
                , new AttachedModelCommand() { Name = "Te_xt Frame" } },
            {TxTextControlActions.insertPageNum
                , new AttachedModelCommand() { Name = "_Page Number" } },
            {TxTextControlActions.insertFields
                , new AttachedModelCommand() { Name = "Fi_elds" } },
            {TxTextControlActions.insertSymbol
                , new AttachedModelCommand() { Name = "_Symbol…" } },
            {TxTextControlActions.insertHyperlink
                , new AttachedModelCommand() { Name = "_Hyperlink…" } },
            {TxTextControlActions.insertBookmark
                , new AttachedModelCommand() { Name = "_Bookmark…" } },
            {TxTextControlActions.insertBreak
                , new AttachedModelCommand() { Name = "Brea_k…" } },
            {TxTextControlActions.insertEditableRegion
                , new AttachedModelCommand() { Name = "_Editable Region" } },
            {TxTextControlActions.enableSpellChecking
                , new AttachedModelCommand() { Name = "Enable Spell _Checking" } },
            {TxTextControlActions.enableHyphenation
                , new AttachedModelCommand() { Name = "Enable _Hyphenation" } },
            {TxTextControlActions.thesaurus
                , new AttachedModelCommand() { Name = "_Thesaurus" } },
            {TxTextControlActions.spelling
                , new AttachedModelCommand() { Name = "_Spelling" } },
            {TxTextControlActions.loadDictionary
                , new AttachedModelCommand() { Name = "Load _Dictionary" } },
            {TxTextControlActions.loadThesaurusFile
                , new AttachedModelCommand() { Name = "_Load Thesaurus File" } },
            {TxTextControlActions.manageSpellingAndHyphenation
                , new AttachedModelCommand() { Name = "Manage Spelling & Hyphenation" } },
            {TxTextControlActions.formatCharacter
                , new AttachedModelCommand() { Name = "_Character…" } },
            {TxTextControlActions.formatParagraph
                , new AttachedModelCommand() { Name = "_Paragraph…" } },
            {TxTextControlActions.formatList
                , new AttachedModelCommand() { Name = "Bullets and _Numbering" } },
            {TxTextControlActions.formatStyles
                , new AttachedModelCommand() { Name = "_Styles…" } },
            {TxTextControlActions.formatMarginsAndPaper
                , new AttachedModelCommand() },
            {TxTextControlActions.formatHeadersAndFooters
                , new AttachedModelCommand() { Name = "_Headers and Footers…" } },
            {TxTextControlActions.formatColumns
                , new AttachedModelCommand() { Name = "C_olumns…" } },
            {TxTextControlActions.formatPageBorders
                , new AttachedModelCommand() { Name = "Page _Borders…" } },
            {TxTextControlActions.formatTabs
                , new AttachedModelCommand() { Name = "_Tabs…" } },
            {TxTextControlActions.formatImage
                , new AttachedModelCommand() { Name = "_Image…" } },
            {TxTextControlActions.formatTextFrame
                , new AttachedModelCommand() { Name = "Te_xt Frame" } },
            {TxTextControlActions.formatShape
                , new AttachedModelCommand() { Name = "Sha_pe…" } },
            {TxTextControlActions.tableInsert
                , new AttachedModelCommand() { Name = "_Insert" } },
            {TxTextControlActions.tableDelete
                , new AttachedModelCommand() { Name = "_Delete" } },
            {TxTextControlActions.tableSelect
                , new AttachedModelCommand() { Name = "S_elect" } },
            {TxTextControlActions.tableMergeCells
                , new AttachedModelCommand() { Name = "_Merge Cells" } },
            {TxTextControlActions.tableSplitCells
                , new AttachedModelCommand() { Name = "_Split Cells" } },
            {TxTextControlActions.tableSplit
                , new AttachedModelCommand() { Name = "_Split Table…" } },
            {TxTextControlActions.tableFormulas
                , new AttachedModelCommand() { Name = "_Formulas" } },
            {TxTextControlActions.tableGridLines
                , new AttachedModelCommand() { Name = "_Grid Lines" } },
            {TxTextControlActions.tableProperties
                , new AttachedModelCommand() { Name = "_Properties…" } },
            {TxTextControlActions.changeTableProperties
                , new AttachedModelCommand() { Name = "_Change Properties…" } }
        })
        { }

        /// <summary>
        /// Hands the given dictionary straight to the base class. A derived set can use this to
        /// supply its own selection of actions instead of the default list.
        /// </summary>
        public TxTextCommandSet(IDictionary<TxTextControlActions, AttachedModelCommand> commands)
            : base(commands: commands)
        { }
        #endregion



        /// <summary>
        /// Forwards to the base only when the command is attached, and returns whatever the base
        /// returns. A null result therefore means either success or a silent skip because
        /// IsAttached was false or null, and the caller cannot tell the two apart.
        /// </summary>
        public override Exception AddCommandHandler(TxTextControlActions key, DoWorkEventHandler handler)
        {
            try
            {
                // The indexer throws KeyNotFoundException for an action with no command.
                // IsAttached is compared with == true because it is nullable, so both null and
                // false count as not attached.
                if (base.Commands[key].IsAttached == true)
                {
                    return base.AddCommandHandler(key, handler);
                }
            }
            catch (Exception ex)
            {
                // The exception, such as a missing key or an error from the base call, is returned
                // as a value rather than rethrown, so callers must inspect the result to notice
                // it.
                return ex;
            }
            // This path is reached only when the command exists but is not attached.
            return null;
        }
        /// <summary>
        /// Uses the same attached-only guard and exception-as-return contract as AddCommandHandler,
        /// but delegates to the base SetCommandHandler.
        /// </summary>
        public override Exception SetCommandHandler(TxTextControlActions key, DoWorkEventHandler handler)
        {
            try
            {
                // A key that is present but not attached falls through to return null, the same
                // result as a successful call.
                if (base.Commands[key].IsAttached == true)
                {
                    return base.SetCommandHandler(key, handler);
                }
            }
            catch (Exception ex)
            {
                return ex;
            }
            return null;
        }
        /// <summary>
        /// Binds the command's IsEnabled dependency property to the given binding, so a view-model
        /// value can turn the menu item on and off. The method returns null on success, on a skip,
        /// or after setting the binding, and returns the exception otherwise.
        /// </summary>
        public Exception SetIsEnabledBinding(TxTextControlActions key, Binding binding)
        {
            try
            {
                // The binding is applied only to attached commands. A command attached later keeps
                // no binding until this method is called again.
                if (base.Commands[key].IsAttached == true)
                {
                    // SetBinding replaces any binding already set on IsEnabledProperty for this
                    // command, so calling the method twice keeps only the second binding.
                    System.Windows.Data.BindingOperations.SetBinding(base.Commands[key], CustomElements.Commands.ModelCommand.IsEnabledProperty, binding);
                }
            }
            catch (Exception ex)
            {
                // Errors from the key lookup or from SetBinding itself come back to the caller
                // here instead of propagating.
                return ex;
            }
            return null;
        }
        /// <summary>
        /// Sets IsAttached, which the three methods above check. For example, calling it with true
        /// and the actions undo and redo marks only those two; a later AddCommandHandler for cut
        /// then returns null without attaching anything. Passing null for isAttached has the same
        /// effect on those guards as false.
        /// </summary>
        public void SetAttachedCommands(bool? isAttached, IEnumerable<TxTextControlActions> actions = null)
        {
            // Leaving actions null applies the value to every command in the dictionary.
            if(actions == null)
            {
                foreach(var item in base.Commands)
                {
                    item.Value.IsAttached = isAttached;
                }
            }
            else
            {
                // Each requested action is looked up on its own. An action listed twice is simply
                // set twice with the same value.
                foreach(var action in actions)
                {
                    // FirstOrDefault with a key match scans the dictionary linearly. For an action
                    // that has no command it yields a default KeyValuePair whose Value is null
                    // instead of throwing, as the indexer would.
                    var found = base.Commands.FirstOrDefault(item => item.Key == action);
                    // The null check skips actions missing from the dictionary, so an unknown
                    // action is ignored without any error.
                    if(found.Value != null)
                    {
                        found.Value.IsAttached = isAttached;
                    }
                } 
            }
            
        }


        /// <summary>
        /// Protected, so derived classes can also raise notifications for properties they add
        /// themselves.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional invoke makes this a no-op when nothing is subscribed, for
            // example before a view has bound to the object.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
