/*
 * Validates a list box both when its items change and when its selection changes, for rules that
 * depend on what the list holds as well as on what is chosen. Validation is attached in OnAttached
 * only for a visible list, and _isAttached makes repeated attach or detach calls add or remove
 * both handlers only once.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for the list box: when its items or its selection change.
    /// </summary>
    public abstract class ListBoxValidationBehavior : AbstractValidationBehavior<ListBox>
    {
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("ListBox.xaml", "ListBoxErrorStyle");

        private bool _isAttached;

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject.IsVisible)
            {
                AttachValidation();
            }
        }

        protected override void AttachValidation()
        {
            if (_isAttached) return;

            _isAttached = true;

            base.AttachValidation();

            ((System.Collections.Specialized.INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += Items_CollectionChanged;
            // Removing a selected item can raise both events, so the rule may run twice for one
            // change.
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();

            if (AssociatedObject != null)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= Items_CollectionChanged;
                // Both handlers come off together, matching the pair added in AttachValidation.
                AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            }
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Validate();
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Validate();
        }
    }
}
