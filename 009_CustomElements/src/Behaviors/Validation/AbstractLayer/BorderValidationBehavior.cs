/*
 * Re-runs the rule on a border whenever the bound ValidationText changes, but only while
 * validation is attached. OnAttached attaches at once only when the border is visible; a hidden
 * border waits for a later AttachValidation call. The _isAttached flag lets the base attach and
 * detach steps run once per change of state, and it also gates the property callback, so text
 * bound before attaching or after detaching validates nothing.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Resources;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// Validation for the border: when ValidationText changes.
    /// </summary>
    public abstract class BorderValidationBehavior : AbstractValidationBehavior<Border>
    {
        /// <summary>
        /// The text the rule checks; a border has no text of its own, so it is bound from outside.
        /// </summary>
        public static readonly DependencyProperty ValidationTextProperty = DependencyProperty.Register(
            "ValidationText",
            typeof(string),
            typeof(BorderValidationBehavior),
            new PropertyMetadata((d, e) => (d as BorderValidationBehavior)?.ValidationText_Changed()));

        public string ValidationText
        {
            get { return (string)GetValue(ValidationTextProperty); }
            set { SetValue(ValidationTextProperty, value); }
        }

        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("Border.xaml", "BorderErrorStyle");

        /// <summary>
        /// True from a completed AttachValidation until the next DetachValidation; no element
        /// events are hooked here, so this flag alone decides whether a text change validates.
        /// </summary>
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
        }

        protected override void DetachValidation()
        {
            if (!_isAttached) return;

            _isAttached = false;

            base.DetachValidation();
        }

        private void ValidationText_Changed()
        {
            // The callback can fire before attaching, for example when the binding first sets the
            // text, and is ignored then.
            if (_isAttached) Validate();
        }
    }
}
