/*
 * Validates the text boxes of a group by their combined length, counting one separator between
 * each pair of non-empty boxes. It then passes the result to SetValidationValues.
 */
using System.Linq;
using System.Windows.Controls;
using CustomElements.Behaviors.Validation.ValidationSets;

namespace eClaim.Validation.ValidationSets
{
    internal class PolicyLengthValidationSet : SummaryLengthValidationSet
    {

        #region Methods

        #region Public

        public override void Validate()
        {
            var textBoxes = Members.Where(item => item.Value is TextBox textBox && !string.IsNullOrEmpty(textBox.Text)).ToArray();

            // For example, "AB" and "CDE" give 2 + 3 + 1 = 6. With no non-empty boxes the sum is
            // -1. An operator not in the switch leaves result true.
            var sumLength = textBoxes.Sum(item => ((TextBox) item.Value).Text.Length) + textBoxes.Count() - 1;
            
            var result = true;
            switch (Operator)
            {
                case ">":
                    result = sumLength > SummaryLength;
                    break;

                case ">=":
                    result = sumLength >= SummaryLength;
                    break;

                case "<":
                    result = sumLength < SummaryLength;
                    break;

                case "<=":
                    result = sumLength <= SummaryLength;
                    break;

            }

            SetValidationValues(textBoxes, result);
        }

        #endregion
        
        #endregion
    }
}
