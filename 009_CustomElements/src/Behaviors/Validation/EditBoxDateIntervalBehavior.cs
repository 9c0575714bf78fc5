/*
 * Applies the same now-relative distance rule as the DateBox interval check, but to an EditBox's
 * text. The greater-than operators accept only future dates that lie closer ahead than Interval,
 * or equal to it for ">=". The less-than operators accept only dates at or before now that lie
 * less than Interval back, or equal to it for "<=".
 */
using CustomElements.Controls;
using System;
using System.Windows;

namespace CustomElements.Behaviors.Validation
{
    /// <summary>
    /// [Now] - [date_value] &lt; / &lt;= / &gt; / &gt;= [interval]
    /// </summary>
    public class EditBoxDateIntervalBehavior : AbstractLayer.EditBoxValidationBehavior
    {
        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register(nameof(Operator), typeof(String), typeof(EditBoxDateIntervalBehavior), null);

        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register(nameof(Interval), typeof(TimeSpan), typeof(EditBoxDateIntervalBehavior), null);

        public String Operator
        {
            get => (String)GetValue(OperatorProperty);
            set => SetValue(OperatorProperty, value);
        }

        public TimeSpan Interval
        {
            get => (TimeSpan)GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }

        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                return;
            }

            if (!DateTime.TryParse(this.AssociatedObject.Text, out DateTime date))
            {
                return;
            }

            // Example: at 10:00 with text parsing to 09:30, gap is +30min and hadPassed is false,
            // so "<" with Interval 1h is valid and ">" is invalid. Empty or unparsable text, or an
            // unknown operator, keeps the previous IsValid.
            TimeSpan gap = DateTime.Now.Subtract(date);
            var hadPassed = gap < TimeSpan.Zero;

            switch (this.Operator)
            {
                case ">":
                    this.IsValid = hadPassed && gap.Negate() < Interval;
                    break;
                case ">=":
                    this.IsValid = hadPassed && gap.Negate() <= Interval;
                    break;
                case "<":
                    this.IsValid = !hadPassed && gap < Interval;
                    break;
                case "<=":
                    this.IsValid = !hadPassed && gap <= Interval;
                    break;
            }
        }
    }
}
