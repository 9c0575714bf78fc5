/*
 * Validates an edit box's text as an email only when the text is non-empty and the box is bound to
 * a selected Recipient; in every other case it counts as valid.
 */
using CustomElements.Behaviors.Validation.AbstractLayer;
using UniversalCommunications;
using DaltaVel.Vm;

namespace DaltaVel.Behaviors.Validation
{
   public class EditBoxRecipientMailAddressBehavior : EditBoxValidationBehavior
    {
        public override void Validate()
        {
            var isValid = true;
            if (!string.IsNullOrEmpty(AssociatedObject.Text))
            {
                if ((AssociatedObject.DataContext as Recipient)?.IsSelected == true)
                {
                    isValid = HelperValidation.ValidateEmail(AssociatedObject.Text);
                }
            }


            // If the result is invalid and IsValid is already false, IsValid is first set to true
            // so that the next step sets it back to false.
            if (!isValid && !base.IsValid)
                base.IsValid = true;

            if (base.IsValid != isValid)
                base.IsValid = isValid;
        }
    }
}
