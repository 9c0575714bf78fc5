/*
 * Validates a DateBox by passing its text together with ComparableObject to a predicate supplied
 * from outside. The comparison rule therefore lives with the caller, and the second operand can be
 * bound separately from the rule.
 */
using CustomElements.Controls;
using CustomElements.Validation.Management;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class DateBoxBackgroundCompareMethodBehavior : AbstractLayer.DateBoxValidationBehavior
    {
        public static readonly DependencyProperty ComparableObjectProperty =
            DependencyProperty.Register(nameof(ComparableObject), typeof(Object),
                typeof(DateBoxBackgroundCompareMethodBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty BackgroundMethodProperty =
            DependencyProperty.Register(nameof(BackgroundMethod), typeof(Func<String, Object, Boolean>),
                typeof(DateBoxBackgroundCompareMethodBehavior), new PropertyMetadata(null));

        public Object ComparableObject
        {
            get => GetValue(ComparableObjectProperty);
            set => SetValue(ComparableObjectProperty, value);
        }

        public Func<String, Object, Boolean> BackgroundMethod
        {
            get => (Func<String, Object, Boolean>)GetValue(BackgroundMethodProperty);
            set => SetValue(BackgroundMethodProperty, value);
        }

        /// <summary>
        /// A null BackgroundMethod makes the field invalid without invoking anything. Otherwise the
        /// predicate's result is stored as is. ComparableObject defaults to null, and the predicate
        /// then receives null as its second argument.
        /// </summary>
        public override void Validate()
        {
            this.IsValid = this.BackgroundMethod != null && this.BackgroundMethod
                .Invoke(this.AssociatedObject.Text, this.ComparableObject);
        }
    }
}
