/*
 * Keeps a List submenu in step with the list formatting at the editor's current selection. The
 * handler receives the submenu through a DoWorkEventArgs argument and finds each child item by
 * comparing its header with the texts in TxTextCommandSet.FormatListHeaders. It stores the matches
 * in the properties below, then sets enabled and checked states from Selection.ListFormat.
 * CheckListMenuItem reads mnuFormat_List and those properties, so it must run only after the
 * handler has filled them in.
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
    /// This class defines an implementation layer for commands relating to List related events
    /// </summary>
    public class Lists
    {
        /// <summary>
        /// Represents the rich text editor
        /// </summary>
        public TextControl TextControl { get; private set; }

        /// <summary>
        /// These properties are reassigned on every opening of the submenu. A header with no
        /// matching item leaves its property null, and each later step skips null items.
        /// </summary>
        internal MenuItem mnuFormat_List { get; private set; }
        internal MenuItem mnuFormat_List_IncreaseLevel { get; private set; }
        internal MenuItem mnuFormat_List_DecreaseLevel { get; private set; }
        internal MenuItem mnuFormat_List_ArabicNumbers { get; private set; }
        internal MenuItem mnuFormat_List_CapitalLetters { get; private set; }
        internal MenuItem mnuFormat_List_Letters { get; private set; }
        internal MenuItem mnuFormat_List_RomanNumbers { get; private set; }
        internal MenuItem mnuFormat_List_SmallRomanNumbers { get; private set; }
        internal MenuItem mnuFormat_List_Bullets { get; private set; }

        /// <summary>
        /// Constructor for the command set implementation
        /// for Lists.
        /// </summary>
        /// <param name="textControl"></param>
        public Lists(TextControl textControl)
        {
            // The editor is kept so that each opening of the submenu can read the list format of
            // its current selection.
            this.TextControl = textControl;
        }

        /// <summary>
        /// This is executed whenever the list submenu is about to be displayed.
        /// It enables or disabled submenu options depending on what is clicked on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void MnuFormat_List_SubmenuOpened(object sender, DoWorkEventArgs e)
        {
            // The submenu comes from the event argument, not from sender. An argument that is not
            // a MenuItem gives null, and the handler then changes nothing.
            mnuFormat_List = e.Argument as MenuItem;

            if (mnuFormat_List == null)
                return;

            // FirstOrDefault returns the first direct child whose Header equals the configured
            // text, or null when no child matches.
            mnuFormat_List_IncreaseLevel = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.increaseLevel]));

            mnuFormat_List_DecreaseLevel = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.decreaseLevel]));

            mnuFormat_List_ArabicNumbers = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.arabicNumbers]));

            mnuFormat_List_CapitalLetters = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.capitalLetters]));

            mnuFormat_List_Letters = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.letters]));

            mnuFormat_List_RomanNumbers = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.romanNumbers]));

            mnuFormat_List_SmallRomanNumbers = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.smallRomanNumbers]));

            mnuFormat_List_Bullets = mnuFormat_List.Items.OfType<MenuItem>().FirstOrDefault(item => item.Header.Equals(TxTextCommandSet.FormatListHeaders[FormatListActions.bullets]));

            // Increasing the level is allowed only inside a list and below level 10. For example,
            // level 9 enables the item and level 10 disables it.
            if (mnuFormat_List_IncreaseLevel != null)
                mnuFormat_List_IncreaseLevel.IsEnabled = TextControl.Selection.ListFormat.Type != ListType.None && TextControl.Selection.ListFormat.Level < 10;

            // Decreasing is allowed only above level 1, so it is disabled at level 1. With
            // ListType.None, both level items are disabled whatever the level is.
            if (mnuFormat_List_DecreaseLevel != null)
                mnuFormat_List_DecreaseLevel.IsEnabled = TextControl.Selection.ListFormat.Type != ListType.None && TextControl.Selection.ListFormat.Level > 1;

            CheckListMenuItem();
        }

        /// <summary>
        /// This changes list styles depending on what is present in the text control
        /// when the submenu is about to be opened.
        /// </summary>
        private void CheckListMenuItem()
        {
            // Every direct MenuItem child is unchecked first, so a check left from an earlier
            // opening does not survive. Entries that are not a MenuItem are skipped.
            foreach (var item in mnuFormat_List.Items)
            {
                if (item as MenuItem != null)
                    ((MenuItem)item).IsChecked = false;
            }

            // At most one item ends up checked. A numbered list picks an item by its number
            // format, a bullet list checks Bullets, and ListType.None leaves every item unchecked.
            switch (TextControl.Selection.ListFormat.Type)
            {
                case ListType.None:
                    break;
                case ListType.Numbered:
                    // A number format that is not handled here leaves all items unchecked, even
                    // though the selection is a numbered list.
                    switch (TextControl.Selection.ListFormat.NumberFormat)
                    {
                        case NumberFormat.ArabicNumbers:
                            if (mnuFormat_List_ArabicNumbers != null)
                                mnuFormat_List_ArabicNumbers.IsChecked = true;

                            break;
                        case NumberFormat.CapitalLetters:
                            if (mnuFormat_List_CapitalLetters != null)
                                mnuFormat_List_CapitalLetters.IsChecked = true;

                            break;
                        case NumberFormat.Letters:
                            if (mnuFormat_List_Letters != null)
                                mnuFormat_List_Letters.IsChecked = true;

                            break;
                        case NumberFormat.RomanNumbers:
                            if (mnuFormat_List_RomanNumbers != null)
                                mnuFormat_List_RomanNumbers.IsChecked = true;

                            break;
                        case NumberFormat.SmallRomanNumbers:
                            if (mnuFormat_List_SmallRomanNumbers != null)
                                mnuFormat_List_SmallRomanNumbers.IsChecked = true;

                            break;
                    }
                    break;
                case ListType.Bullets:
                    if (mnuFormat_List_Bullets != null)
                        mnuFormat_List_Bullets.IsChecked = true;
                    break;
            }
        }
    }
}
