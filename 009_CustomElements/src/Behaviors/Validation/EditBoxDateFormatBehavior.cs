/*
 * Marks an EditBox valid when its text parses as a date in the current culture. Empty text returns
 * early, leaving IsValid unchanged.
 */
using CustomElements.Controls;
using System;

namespace CustomElements.Behaviors.Validation
{
    public class EditBoxDateFormatBehavior : AbstractLayer.EditBoxValidationBehavior
    {
        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                return;
            }

            this.IsValid = DateTime.TryParse(this.AssociatedObject.Text, out DateTime date);
        }
    }
}
