/*
 * Validates a group of members together by comparing the combined length of their TextBox texts
 * with SummaryLength through Operator. Validate sums the lengths of the non-empty text boxes.
 * SetValidationValues then gives that one result to every counted member and marks the rest valid.
 */
namespace CustomElements.Behaviors.Validation.ValidationSets
{
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using CustomElements.Validation.Management;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class SummaryLengthValidationSet : AbstractValidationSet
    {
        public int SummaryLength { get => (int)GetValue(SummaryLengthProperty); set => SetValue(SummaryLengthProperty, value); }
        public static readonly DependencyProperty SummaryLengthProperty =
            DependencyProperty.Register("SummaryLength", typeof(int), typeof(SummaryLengthValidationSet));

        public string Operator { get => (string)GetValue(OperatorProperty); set => SetValue(OperatorProperty, value); }
        public static readonly DependencyProperty OperatorProperty =
            DependencyProperty.Register("Operator", typeof(string), typeof(SummaryLengthValidationSet));

        public override void Validate()
        {
            // Members that are not TextBoxes, and empty boxes, are left out of the count. The
            // query is lazy and is re-run each time it is enumerated below.
            IEnumerable<KeyValuePair<IValidationMember, FrameworkElement>> textElements = Members.Where(item => item.Value is TextBox && !string.IsNullOrEmpty((item.Value as TextBox).Text));
            int textLength = textElements.Sum(item => (item.Value as TextBox).Text.Length);
            bool isValid = true;
            // Example: texts "abc" and "de" give a length of 5, so with Operator "<=" and
            // SummaryLength 4 all counted boxes become invalid. An unknown or null operator leaves
            // the set valid.
            switch (this.Operator)
            {
                case ">":
                    isValid = textLength > this.SummaryLength;
                    break;
                case ">=":
                    isValid = textLength >= this.SummaryLength;
                    break;
                case "<":
                    isValid = textLength < this.SummaryLength;
                    break;
                case "<=":
                    isValid = textLength <= this.SummaryLength;
                    break;
            }

            SetValidationValues(textElements, isValid);
        }

        protected virtual void SetValidationValues(IEnumerable<KeyValuePair<IValidationMember, FrameworkElement>> validatableElements, bool isValid)
        {
            // Except compares whole key-value pairs, so members outside the counted set are reset
            // to valid and cannot keep an old error.
            IEnumerable<KeyValuePair<IValidationMember, FrameworkElement>> nonValidationElements = Members.Except(validatableElements);
            foreach (KeyValuePair<IValidationMember, FrameworkElement> nonValidationElement in nonValidationElements)
            {
                nonValidationElement.Key.IsValid = true;
            }

            foreach (KeyValuePair<IValidationMember, FrameworkElement> validatableElement in validatableElements)
            {
                validatableElement.Key.IsValid = isValid;
            }
        }
    }
}
