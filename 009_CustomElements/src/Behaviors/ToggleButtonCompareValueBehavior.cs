/*
 * Sets a ToggleButton's checked state whenever a bound command raises its Executed event, by
 * comparing the event's argument with a configured value. The property-changed callback of
 * CompareValueCommand moves the Executed handler from the old command to the new one. The Loaded
 * and Unloaded handlers detach it while the button is out of the tree and restore it when the
 * button returns. In hard comparison mode every execution sets the button to true, false or
 * indeterminate, while in the other mode a match can only check the button.
 */
using CustomElements.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace CustomElements.Behaviors
{
    public class ToggleButtonCompareValueBehavior : Behavior<ToggleButton>
    {
        #region Protected
        protected override void OnAttached()
        {
            base.OnAttached();

            // Unloaded detaches the handler and Loaded reattaches it, so a reloaded button keeps
            // reacting to the bound command.
            AssociatedObject.Loaded += (sender, e) =>
                {
                    if (CompareValueCommand != null)
                    {
                        // Removing before adding keeps the handler registered once when the
                        // property callback has already attached it.
                        CompareValueCommand.Executed -= CompareValueCommand_Executed;
                        CompareValueCommand.Executed += CompareValueCommand_Executed;
                    }
                };
            AssociatedObject.Unloaded += (sender, e) =>
                {
                    if (CompareValueCommand != null)
                    {
                        CompareValueCommand.Executed -= CompareValueCommand_Executed;
                    }
                };
        }
        #endregion

        #region CompareValue Property
        /// <summary>
        /// Defines the values of comparison.
        /// </summary>
        public static readonly DependencyProperty ComparableValueProperty =
            DependencyProperty.Register("ComparableValue", typeof(Object),
            typeof(ToggleButtonCompareValueBehavior));
        /// <summary>
        /// Defines the values of comparison.
        /// </summary>
        public Object ComparableValue
        {
            get { return GetValue(ComparableValueProperty); }
            set { SetValue(ComparableValueProperty, value); }
        }
        #endregion

        #region IsHardComparison Property
        /// <summary>
        /// Defines comparae operations with types.
        /// </summary>
        public static readonly DependencyProperty IsHardComparisonProperty =
            DependencyProperty.Register("IsHardComparison", typeof(Boolean),
            typeof(ToggleButtonCompareValueBehavior));
        /// <summary>
        /// Defines comparae operations with types.
        /// </summary>
        public Boolean IsHardComparison
        {
            get { return (Boolean)GetValue(IsHardComparisonProperty); }
            set { SetValue(IsHardComparisonProperty, value); }
        }
        #endregion

        #region CompareValueCommand Property
        /// <summary>
        /// Defines the comparison command.
        /// </summary>
        public static readonly DependencyProperty CompareValueCommandProperty =
            DependencyProperty.Register("CompareValueCommand", typeof(ModelCommand),
            typeof(ToggleButtonCompareValueBehavior), new PropertyMetadata((d, e) =>
                {
                    ToggleButtonCompareValueBehavior behavior = d as ToggleButtonCompareValueBehavior;
                    ModelCommand oldCommand = e.OldValue as ModelCommand;
                    ModelCommand newCommand = e.NewValue as ModelCommand;

                    if (oldCommand != null)
                    {
                        // Unsubscribing the replaced command stops it from driving this button
                        // after the binding changes.
                        oldCommand.Executed -= behavior.CompareValueCommand_Executed;
                    }

                    if (newCommand != null)
                    {
                        newCommand.Executed += behavior.CompareValueCommand_Executed;
                    }
                }));
        /// <summary>
        /// Defines the comparison command.
        /// </summary>
        public ModelCommand CompareValueCommand
        {
            get { return (ModelCommand)GetValue(CompareValueCommandProperty); }
            set { SetValue(CompareValueCommandProperty, value); }
        }

        private void CompareValueCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // The command can fire while the behavior is not attached to a button, so there is
            // nothing to update then.
            if (AssociatedObject == null)
            {
                return;
            }

            if (IsHardComparison)
            {
                // A null on either side gives the indeterminate state. For example, with
                // ComparableValue 3, an argument of 3 gives true, 4 gives false and null gives
                // null.
                if (ComparableValue == null || e.Argument == null)
                {
                    AssociatedObject.IsChecked = null;
                }
                else
                {
                    // Equals is taken from ComparableValue's runtime type, so a boxed Int32 5
                    // against an Int64 5 yields false.
                    AssociatedObject.IsChecked = ComparableValue.Equals(e.Argument);
                }
            }
            else
            {
                // A null ComparableValue, or an argument that does not match, leaves IsChecked as
                // it was, so a checked button stays checked.
                if (ComparableValue == null)
                {
                    return;
                }
                else if (ComparableValue.Equals(e.Argument))
                {
                    AssociatedObject.IsChecked = true;
                }
            }
        }
        #endregion
    }
}
