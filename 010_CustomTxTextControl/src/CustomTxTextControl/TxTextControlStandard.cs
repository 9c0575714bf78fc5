/*
 * Builds the editor's menu and binds a TxTextCommandSet's commands to actions on the templated
 * TextControl. OnApplyTemplate creates a HandlingController for PART_TextControl, finds the menu
 * and tray parts, clears wiredSet and calls Initialize, which also runs whenever CommandSet
 * changes. Initialize does nothing until a controller exists. When no set is given it substitutes
 * an EditTxTextCommandSet, and that assignment re-enters Initialize through the property callback.
 * It wires each set only once: it replaces each action's handler, picks the edit mode from the
 * paste command, and then rebuilds the menu. MenuLayout fixes which actions appear under which
 * header, and in what order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CustomElements.Commands;
using CustomTxTextControl.CommandSets;
using CustomTxTextControl.CommandSets.AbstractLayer;
using CustomTxTextControl.Resources;
using TX_Text_Control_Words;
using TXTextControl.WPF;

namespace CustomTxTextControl
{
    /// <summary>
    /// The editor: a menu and a toolbar tray built from CommandSet over a TextControl (template parts PART_Menu,
    /// PART_ToolBarTray, PART_TextControl). The attached commands of the set run the editor's actions through
    /// the HandlingController; without a CommandSet the full edit profile is used.
    /// </summary>
    public class TxTextControlStandard : Control
    {
        /// <summary>
        /// Icons are requested at 96, the standard device-independent DPI.
        /// </summary>
        private const float Dpi = 96;

        /// <summary>
        /// Changing the set re-runs Initialize; before the template is applied that call returns at
        /// once, and OnApplyTemplate wires the set later.
        /// </summary>
        public static readonly DependencyProperty CommandSetProperty = DependencyProperty.Register(nameof(CommandSet), typeof(TxTextCommandSet), typeof(TxTextControlStandard),
            new PropertyMetadata((d, e) => ((TxTextControlStandard)d).Initialize()));

        /// <summary>The menus and the submenu actions each one shows, in menu order.</summary>
        private static readonly (string Header, TxTextControlActions[] Actions)[] MenuLayout =
        {
            ("MNUFILE_TEXT", new[] { TxTextControlActions.newFile, TxTextControlActions.openFile, TxTextControlActions.saveFile, TxTextControlActions.saveAs, TxTextControlActions.print }),
            ("MNUEDIT_TEXT", new[] { TxTextControlActions.undo, TxTextControlActions.redo, TxTextControlActions.cut, TxTextControlActions.copy, TxTextControlActions.paste, TxTextControlActions.selectAll }),
            ("MNUVIEW_TEXT", new[] { TxTextControlActions.toolbar, TxTextControlActions.statusBar }),
            ("MNUINSERT_TEXT", new[] { TxTextControlActions.insertPageNum }),
            ("MNUFORMAT_TEXT", new[] { TxTextControlActions.formatList }),
            ("MNUTABLE_TEXT", new[] { TxTextControlActions.tableInsert, TxTextControlActions.tableDelete, TxTextControlActions.tableSelect, TxTextControlActions.tableSplit, TxTextControlActions.tableFormulas, TxTextControlActions.changeTableProperties }),
        };

        static TxTextControlStandard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TxTextControlStandard), new FrameworkPropertyMetadata(typeof(TxTextControlStandard)));
        }

        public TxTextCommandSet CommandSet
        {
            get => (TxTextCommandSet)GetValue(CommandSetProperty);
            set => SetValue(CommandSetProperty, value);
        }

        public HandlingController HandlingController { get; private set; }

        public Menu Menu { get; private set; }

        public ToolBarTray ToolBarTray { get; private set; }

        /// <summary>
        /// The set whose handlers and menu are in place; comparing against it stops Initialize from
        /// wiring the same set again on repeated calls.
        /// </summary>
        private TxTextCommandSet wiredSet;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_TextControl") is TextControl textControl)
            {
                // A re-applied template gets a new controller; the old one is deinitialized before
                // it is replaced.
                HandlingController?.DeinitializeHandlers();
                HandlingController = new HandlingController(textControl);
            }
            Menu = GetTemplateChild("PART_Menu") as Menu;
            ToolBarTray = GetTemplateChild("PART_ToolBarTray") as ToolBarTray;
            // Cleared so that the current set is wired again to the new controller and parts, even
            // when it is the same set.
            wiredSet = null;
            Initialize();
        }

        /// <summary>Wires the command set to the editor and builds the menu, once per set.</summary>
        private void Initialize()
        {
            if (HandlingController == null) return;
            if (CommandSet == null)
            {
                // Setting the property fires its callback, which calls Initialize again with this
                // set; returning here avoids wiring it twice.
                CommandSet = new EditTxTextCommandSet();
                return;
            }
            if (wiredSet == CommandSet) return;
            wiredSet = CommandSet;

            // The locals fix the controller and TextControl inside the closures, so the handlers
            // keep targeting the ones that were current when the set was wired.
            var controller = HandlingController;
            var textControl = controller.TextControl;
            // Only openFile reads e.Argument, as a file name; from the menu the argument is the
            // MenuItem itself, so Open gets null and shows its dialog.
            var handlers = new Dictionary<TxTextControlActions, DoWorkEventHandler>
            {
                { TxTextControlActions.newFile, (s, e) => controller.FileHandler.New() },
                { TxTextControlActions.openFile, (s, e) => controller.FileHandler.Open(e.Argument as string) },
                { TxTextControlActions.saveFile, (s, e) => controller.FileHandler.Save() },
                { TxTextControlActions.saveAs, (s, e) => controller.FileHandler.SaveAs() },
                { TxTextControlActions.print, (s, e) => textControl.Print(controller.FileHandler.DocumentFileName ?? CommonData.ProductName, true) },
                { TxTextControlActions.undo, (s, e) => textControl.Undo() },
                { TxTextControlActions.redo, (s, e) => textControl.Redo() },
                { TxTextControlActions.cut, (s, e) => textControl.Cut() },
                { TxTextControlActions.copy, (s, e) => textControl.Copy() },
                { TxTextControlActions.paste, (s, e) => textControl.Paste() },
                { TxTextControlActions.selectAll, (s, e) => textControl.SelectAll() },
                { TxTextControlActions.toolbar, (s, e) => wiredSet.ToolBarVisibility = Toggle(wiredSet.ToolBarVisibility) },
                { TxTextControlActions.statusBar, (s, e) => wiredSet.StatusBarVisibility = Toggle(wiredSet.StatusBarVisibility) },
                { TxTextControlActions.insertPageNum, (s, e) => controller.CommonHelpers.InsertPageNumber() },
                { TxTextControlActions.formatList, controller.Lists.MnuFormat_List_SubmenuOpened },
                { TxTextControlActions.tableInsert, controller.Tables.MnuTable_Insert_SubmenuOpened },
                { TxTextControlActions.tableDelete, controller.Tables.MnuTable_Delete_SubmenuOpened },
                { TxTextControlActions.tableSelect, controller.Tables.MnuTable_Select_SubmenuOpened },
                { TxTextControlActions.tableSplit, controller.Tables.MnuTable_Split_SubmenuOpened },
                { TxTextControlActions.tableFormulas, controller.Tables.MnuTable_Formulas_SubmenuOpened },
                { TxTextControlActions.changeTableProperties, (s, e) => new ChangeTablePropertiesDialog(textControl) { Owner = Window.GetWindow(this) }.ShowDialog() },
            };
            foreach (var handler in handlers)
            {
                // SetCommandHandler swaps only the handler that was set earlier for that key, so
                // re-wiring does not stack handlers; an action the set lacks comes back as a
                // returned exception and is skipped.
                CommandSet.SetCommandHandler(handler.Key, handler.Value);
            }
            // Editing is allowed only when the set has a paste command whose IsAttached is true;
            // when IsAttached is false or null, the text can only be read and selected.
            textControl.EditMode = CommandSet.Commands.TryGetValue(TxTextControlActions.paste, out var paste) && paste.IsAttached == true
                ? TXTextControl.EditMode.Edit : TXTextControl.EditMode.ReadAndSelect;

            BuildMenu();
        }

        private static Visibility Toggle(Visibility visibility) => visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        private void BuildMenu()
        {
            if (Menu == null) return;
            // Clearing first keeps a rebuild for a new set from appending a second copy of every
            // menu.
            Menu.Items.Clear();
            foreach (var (header, actions) in MenuLayout)
            {
                // The header text is looked up in the resource table under the layout's MNU key.
                var menu = new MenuItem { Header = CommonData.Resources[header] };
                // Actions the set lacks are left out; a header whose actions are all missing still
                // appears, with an empty submenu.
                foreach (var action in actions.Where(action => CommandSet.Commands.ContainsKey(action)))
                {
                    var command = CommandSet[action];
                    var item = new MenuItem { Header = command.Name, Command = command };
                    // Handlers receive the clicked MenuItem as e.Argument.
                    item.CommandParameter = item;
                    // The item's visibility follows the command's own Visibility, so the set can
                    // hide an item without rebuilding the menu.
                    item.SetBinding(VisibilityProperty, new Binding(nameof(AttachedModelCommand.Visibility)) { Source = command });
                    menu.Items.Add(item);
                }
                Menu.Items.Add(menu);
                // Walks the new menu's items and their submenus for items whose Tag names an icon.
                SetIconsToMenuItem(menu);
            }
        }

        /// <summary>Gives each menu item whose Tag names an icon that icon, through all submenus.</summary>
        public static void SetIconsToMenuItem(MenuItem menuItem)
        {
            // OfType skips separators and any other entries that are not MenuItems.
            foreach (MenuItem mi in menuItem.Items.OfType<MenuItem>())
            {
                if (!string.IsNullOrEmpty(mi.Tag as string))
                {
                    mi.Icon = new System.Windows.Controls.Image { Source = ResourceProvider.GetSmallIcon(mi.Tag as string, Dpi) };
                }

                if (mi.Items.Count > 0)
                {
                    // The recursion covers nested submenus to any depth.
                    SetIconsToMenuItem(mi);
                }
            }
        }

        /// <summary>Replaces the content of each toolbar button whose Tag names an icon by that icon.</summary>
        public static void SetIconsToToolBar(ToolBar toolBar)
        {
            // Only button-derived items are changed, and their whole Content is replaced by the
            // image.
            foreach (var item in toolBar.Items.OfType<System.Windows.Controls.Primitives.ButtonBase>())
            {
                if (!string.IsNullOrEmpty(item.Tag as string))
                {
                    item.Content = new System.Windows.Controls.Image { Source = ResourceProvider.GetSmallIcon(item.Tag as string, Dpi) };
                }
            }
        }
    }
}
