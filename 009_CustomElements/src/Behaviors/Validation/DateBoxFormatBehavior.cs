/*
 * Marks a DateBox valid when its text parses as a date under the current culture. Empty text
 * returns early and leaves IsValid as it was.
 */
using CustomElements.Controls;
using System;
using System.Windows.Threading;

namespace CustomElements.Behaviors.Validation
{
    public class DateBoxFormatBehavior : AbstractLayer.DateBoxValidationBehavior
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
