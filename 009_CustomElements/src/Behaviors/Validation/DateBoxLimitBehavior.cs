/*
 * Compares a parsed DateBox date with Limit using the operator string and stores the result in
 * IsValid. A change of Limit can trigger revalidation, which keeps the check current when Limit is
 * bound and its source moves.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomElements.Behaviors.Validation
{
    /// <summary>
    /// [date_value] &lt; / &lt;= / &gt; / &gt;= [limit_date_value]
    /// </summary>
    public class DateBoxLimitBehavior : AbstractLayer.DateBoxValidationBehavior
    {
        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register(nameof(Operator), typeof(String), typeof(DateBoxLimitBehavior), null);

        public static readonly DependencyProperty LimitProperty =
            DependencyProperty.Register(nameof(Limit), typeof(DateTime), typeof(DateBoxLimitBehavior),
                new PropertyMetadata((d, e) =>
                {
                    DateBoxLimitBehavior behavior = d as DateBoxLimitBehavior;
                    if (behavior?.ValidateWhenLimitChanged == true)
                    {
                        behavior.Validate();
                    }
                }));

        public static readonly DependencyProperty ValidateWhenLimitChangedProperty =
            DependencyProperty.Register(nameof(ValidateWhenLimitChanged), typeof(Boolean),
                typeof(DateBoxLimitBehavior), null);

        public String Operator
        {
            get => (String) GetValue(OperatorProperty);
            set => SetValue(OperatorProperty, value);
        }

        public DateTime Limit
        {
            get => (DateTime) GetValue(LimitProperty);
            set => SetValue(LimitProperty, value);
        }

        public Boolean ValidateWhenLimitChanged
        {
            get => (Boolean) GetValue(ValidateWhenLimitChangedProperty);
            set => SetValue(ValidateWhenLimitChangedProperty, value);
        }

        public override void Validate()
        {
            // The null-conditional guard matters because the Limit callback can call Validate
            // before the behavior is attached. A null text then counts as empty and returns with
            // IsValid unchanged.
            if (string.IsNullOrEmpty(this.AssociatedObject?.Text))
            {
                return;
            }

            if (!DateTime.TryParse(this.AssociatedObject.Text, out DateTime date))
            {
                return;
            }

            // The comparison includes the time of day. Example: text parsed to midnight equals a
            // Limit at midnight of the same day, so "<" yields invalid and "<=" yields valid. An
            // unrecognized or null Operator leaves IsValid unchanged.
            switch (this.Operator)
            {
                case ">":
                    this.IsValid = date > this.Limit;
                    break;
                case ">=":
                    this.IsValid = date >= this.Limit;
                    break;
                case "<":
                    this.IsValid = date < this.Limit;
                    break;
                case "<=":
                    this.IsValid = date <= this.Limit;
                    break;
            }
        }
    }
}
