/*
 * Selects the TreeView item whose data item equals the argument of a bound command's Executed
 * event. The SelectItemCommand property callback moves the Executed handler from the old command
 * to the new one. The search starts at the TreeView, checks the current level's container for the
 * item, then descends depth-first through generated TreeViewItem containers. Items without a
 * generated container are skipped and cannot be found. IsForcedFocusable makes a matching
 * container focusable before the focusability check runs.
 */
using CustomElements.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace CustomElements.Behaviors
{
    public class TreeViewSelectItemBehavior : Behavior<TreeView>
    {
        #region IsForcedFocusable Property
        /// <summary>
        /// Force to item focusable.
        /// </summary>
        public static readonly DependencyProperty IsForcedFocusableProperty =
            DependencyProperty.Register("IsForcedFocusable", typeof(Boolean),
            typeof(TreeViewSelectItemBehavior));
        /// <summary>
        /// Force to item focusable.
        /// </summary>
        public Boolean IsForcedFocusable
        {
            get { return (Boolean)GetValue(IsForcedFocusableProperty); }
            set { SetValue(IsForcedFocusableProperty, value); }
        }
        #endregion

        #region SelectItemCommand Property
        /// <summary>
        /// Defines the selected command.
        /// </summary>
        public static readonly DependencyProperty SelectItemCommandProperty =
            DependencyProperty.Register("SelectItemCommand", typeof(ModelCommand),
            typeof(TreeViewSelectItemBehavior), new PropertyMetadata((d, e) =>
                {
                    TreeViewSelectItemBehavior behavior = d as TreeViewSelectItemBehavior;
                    ModelCommand oldCommand = e.OldValue as ModelCommand;
                    ModelCommand newCommand = e.NewValue as ModelCommand;

                    if (oldCommand != null)
                    {
                        // Detaching the old command keeps a replaced command from selecting items
                        // in this tree.
                        oldCommand.Executed -= behavior.SelectItemCommand_Executed;
                    }

                    if (newCommand != null)
                    {
                        newCommand.Executed += behavior.SelectItemCommand_Executed;
                    }
                }));
        /// <summary>
        /// Defines the selected command.
        /// </summary>
        public ModelCommand SelectItemCommand
        {
            get { return (ModelCommand)GetValue(SelectItemCommandProperty); }
            set { SetValue(SelectItemCommandProperty, value); }
        }

        private void SelectItemCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // A null result leaves the current selection unchanged.
            TreeViewItem item = GetFocusableTreeViewItemBySourceItem(AssociatedObject, e.Argument);
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        private TreeViewItem GetFocusableTreeViewItemBySourceItem(ItemsControl itemsContainer, Object item)
        {
            // ContainerFromItem returns null when the item is not a direct child of this container
            // or when its container has not been generated.
            TreeViewItem foundItem = itemsContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (foundItem != null)
            {
                // Forcing changes the container's Focusable value permanently, not just for this
                // search.
                if (IsForcedFocusable)
                {
                    foundItem.Focusable = true;
                }

                // A non-focusable match is not returned, and the loop below keeps searching this
                // level's descendants, including the match's own children.
                if (foundItem.Focusable)
                {
                    return foundItem;
                }
            }

            // Children are searched in item order and the first focusable match found wins.
            for (Int32 i = 0; i < itemsContainer.Items.Count; i++)
            {
                TreeViewItem hostItemContainer = itemsContainer.ItemContainerGenerator.ContainerFromItem(itemsContainer.Items[i]) as TreeViewItem;
                if (hostItemContainer != null)
                {
                    foundItem = GetFocusableTreeViewItemBySourceItem(hostItemContainer, item);
                    if (foundItem != null)
                    {
                        return foundItem;
                    }
                }
            }

            return null;
        }
        #endregion
    }
}
