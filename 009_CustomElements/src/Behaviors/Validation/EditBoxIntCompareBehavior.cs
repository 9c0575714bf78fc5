/*
 * Parses an EditBox's text as a 32-bit integer under the current culture and compares it with
 * Value using the operator string. Empty text, text that is not an integer (such as "3.5") and
 * values outside the Int32 range return early and keep the previous IsValid. An unknown operator
 * also changes nothing.
 */
using CustomElements.Controls;
using System;
using System.Windows;

namespace CustomElements.Behaviors.Validation
{
    public class EditBoxIntCompareBehavior : AbstractLayer.EditBoxValidationBehavior
    {

        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register(nameof(Operator), typeof(String), typeof(EditBoxIntCompareBehavior), null);

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(int), typeof(EditBoxIntCompareBehavior), null);

        public String Operator
        {
            get => (String)GetValue(OperatorProperty);
            set => SetValue(OperatorProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                return;
            }

            if (!int.TryParse(this.AssociatedObject.Text, out int iValue))
            {
                return;
            }

            // Example: Value 10 with ">=" marks "10" valid and "9" invalid; with "<", the same
            // "10" is invalid.
            switch (this.Operator)
            {
                case ">":
                    this.IsValid = iValue > Value;
                    break;
                case ">=":
                    this.IsValid = iValue >= Value;
                    break;
                case "<":
                    this.IsValid = iValue < Value;
                    break;
                case "<=":
                    this.IsValid = iValue <= Value;
                    break;
            }
        }
    }
}
