/*
 * Validates an items control each time its item collection raises CollectionChanged, so adding,
 * removing, replacing or resetting items re-runs the rule. The event is reached by casting Items
 * to INotifyCollectionChanged, since ItemCollection exposes it publicly only through that
 * interface. Validation is attached in OnAttached only for a visible control, and _isAttached
 * keeps the handler from being subscribed or removed twice.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for the items control: when its items change.
    /// </summary>
    public abstract class ItemsControlValidationBehavior : AbstractValidationBehavior<ItemsControl>
    {
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("ItemsControl.xaml", "ItemsControlErrorStyle");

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
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();

            // The cast must match the one used when subscribing, or the handler would stay on the
            // collection.
            if (AssociatedObject != null)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= Items_CollectionChanged;
            }
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Validate();
        }
    }
}
