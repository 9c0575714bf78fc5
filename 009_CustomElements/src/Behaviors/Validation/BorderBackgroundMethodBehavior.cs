/*
 * Validates a Border by handing its ValidationText to a predicate supplied from outside and
 * storing the predicate's answer in IsValid.
 */
using CustomElements.Controls;
using System;
using System.Windows;

namespace CustomElements.Behaviors.Validation
{
    public class BorderBackgroundMethodBehavior : AbstractLayer.BorderValidationBehavior
    {
        public static readonly DependencyProperty BackgroundMethodProperty =
            DependencyProperty.Register(nameof(BackgroundMethod), typeof(Func<String, Boolean>),
                typeof(BorderBackgroundMethodBehavior), new PropertyMetadata(null));

        public Func<String, Boolean> BackgroundMethod
        {
            get => (Func<String, Boolean>)GetValue(BackgroundMethodProperty);
            set => SetValue(BackgroundMethodProperty, value);
        }

        /// <summary>
        /// With no BackgroundMethod assigned the field is always invalid; the &amp;&amp;
        /// short-circuits, so a null delegate is never invoked.
        /// </summary>
        public override void Validate()
        {
            this.IsValid = this.BackgroundMethod != null && this.BackgroundMethod.Invoke(this.ValidationText);
        }
    }
}
