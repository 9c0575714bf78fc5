/*
 * Empty text leaves IsValid unchanged. Other text must parse as a number written with the local
 * decimal separator.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using System.Globalization;

    public class EditBoxDoubleBehavior : EditBoxValidationBehavior
    {
        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                return;
            }

            // The local separator is replaced by a period for the en-CA parse, so under a comma
            // culture "3,5" is read as "3.5".
            string normalizedText = this.AssociatedObject.Text.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
            IsValid = double.TryParse(normalizedText, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-CA"), out double _);
        }
    }
}
