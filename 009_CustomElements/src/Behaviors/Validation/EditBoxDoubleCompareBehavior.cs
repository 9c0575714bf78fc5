/*
 * Parses an EditBox's text as a floating-point number, compares it with Value using the operator
 * string and stores the outcome in IsValid. Empty or unparsable text, or an operator other than
 * the four handled, keeps the previous IsValid.
 */
using CustomElements.Controls;
using System;
using System.Globalization;
using System.Windows;

namespace CustomElements.Behaviors.Validation
{
    public class EditBoxDoubleCompareBehavior : AbstractLayer.EditBoxValidationBehavior
    {

        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register(nameof(Operator), typeof(String), typeof(EditBoxDoubleCompareBehavior), null);

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(EditBoxDoubleCompareBehavior), null);

        public String Operator
        {
            get => (String)GetValue(OperatorProperty);
            set => SetValue(OperatorProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                return;
            }

            // The current culture's decimal separator is rewritten to "." and the result is parsed
            // with en-CA rules, so "3,5" typed under a comma-decimal culture becomes 3.5.
            // NumberStyles.Any also accepts signs, exponents, thousands separators and currency
            // symbols.
            if (!double.TryParse(this.AssociatedObject.Text.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, "."),
                NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-CA"), out double dValue))
            {
                return;
            }

            // The comparison is exact, with no tolerance: Value 5 with ">=" rejects 4.9999.
            switch (this.Operator)
            {
                case ">":
                    this.IsValid = dValue > Value;
                    break;
                case ">=":
                    this.IsValid = dValue >= Value;
                    break;
                case "<":
                    this.IsValid = dValue < Value;
                    break;
                case "<=":
                    this.IsValid = dValue <= Value;
                    break;
            }
        }
    }
}
