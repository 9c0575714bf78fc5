/*
 * Accepts an EditBox's text only when it is a well-formed absolute URI with the http or https
 * scheme.
 */
using CustomElements.Controls;
using System;

namespace CustomElements.Behaviors.Validation
{
    public class EditBoxUriBehavior : AbstractLayer.EditBoxValidationBehavior
    {
        public override void Validate()
        {
            bool isValid = false;

            // Unlike the other format checks, empty or null text is not skipped here: it fails the
            // well-formedness test and marks the field invalid.
            if (!Uri.IsWellFormedUriString(this.AssociatedObject.Text, UriKind.Absolute))
            {
                isValid = false;
            }
            else
            {
                var result = Uri.TryCreate(this.AssociatedObject.Text, UriKind.Absolute, out Uri uri);
                if (!result)
                {
                    isValid = false;
                }
                else
                {
                    // Require either http or https scheme
                    isValid = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
                }
            }

            IsValid = isValid;
        }
    }
}
