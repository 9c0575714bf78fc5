/*
 * Checks an EditBox's text as one or more mail addresses separated by semicolons. Each address
 * must pass length and character rules on its account part and on each dot-separated domain label.
 * Empty text counts as valid; otherwise IsValid is true only if all addresses pass.
 */
using CustomElements.Controls;
using System.Linq;
using System.Text.RegularExpressions;

namespace CustomElements.Behaviors.Validation
{
    public class EditBoxMailAddressBehavior : AbstractLayer.EditBoxValidationBehavior
    {
        /// <summary>
        /// RegLabel covers the account part and every domain label except the last; RegDomainLast
        /// requires the final label to be two or more letters.
        /// </summary>
        static readonly Regex RegLabel =
            new Regex("^[!#$%&'*+-/=?^_`{|}~.a-zA-Z0-9]{1,}$", RegexOptions.IgnoreCase);

        static readonly Regex RegDomainLast = new Regex("^[a-zA-Z]{2,}$", RegexOptions.IgnoreCase);

        private static bool ValidateEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;

            return email.Split(';')
                .Select(m => m.Trim())
                .ToArray()
                .All(ValidateSingleEmail);
        }

        private static bool ValidateSingleEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;

            if (email.Length > 255)
                return false;

            string[] parts = email.Split(new[] { "@" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
                return false;

            if (parts.Any(string.IsNullOrEmpty))
                return false;

            string account = parts[0];
            string domain = parts[1];

            // The account part may hold at most 64 characters, and may not start with, end with or
            // double a dot or a hyphen.
            if (account.Length > 64)
                return false;

            if (account.StartsWith(".") || account.EndsWith(".") || account.Contains(@".."))
                return false;
            if (account.StartsWith("-") || account.EndsWith("-") || account.Contains(@"--"))
                return false;

            if (!RegLabel.IsMatch(account))
                return false;

            if (domain.Length > 253)
                return false;

            // Example: "mail.example.com" splits into three labels of at most 63 characters each;
            // "mail" and "example" must match RegLabel, and "com" must be letters only. A bare
            // "host" gives one label and fails.
            string[] labels = domain.Split(new[] { @"." }, System.StringSplitOptions.None);
            if (labels.Length <= 1)
                return false;

            if (labels.Any(string.IsNullOrEmpty))
                return false;

            if (labels.Any(d => d.Length > 63))
                return false;

            for (int i = 0; i < labels.Length; i++)
            {
                string s = labels[i];

                if (i + 1 < labels.Length)
                {
                    if (!RegLabel.IsMatch(s))
                        return false;
                }
                else
                {
                    if (!RegDomainLast.IsMatch(s))
                        return false;
                }
            }

            return true;
        }

        public override void Validate()
        {
            if (string.IsNullOrEmpty(this.AssociatedObject.Text))
            {
                this.IsValid = true;
                return;
            }

            var res = ValidateEmail(this.AssociatedObject.Text);
            if (!res)
            {
                this.IsValid = true;
            }

            this.IsValid = res;
        }
    }
}
