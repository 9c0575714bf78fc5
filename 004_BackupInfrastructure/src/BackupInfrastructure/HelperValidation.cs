/*
 * Checks email address syntax with length limits and character rules for the local part and for
 * each domain label.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace BackupInfrastructure
{
    public static class HelperValidation
    {
	    private static readonly Regex RegLabel = new Regex(@"^[!#$%&'*+-/=?^_`{|}~.a-zA-Z0-9]{1,}$", RegexOptions.IgnoreCase);
	    private static readonly Regex RegDomainLast = new Regex(@"^[a-zA-Z]{2,4}$", RegexOptions.IgnoreCase);

	    public static bool ValidateEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) return false;
            if (email.Length > 255) return false;
            var split = email.Split(new [] {"@"}, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 2 || split.Any(string.IsNullOrEmpty)) return false;
            var user = split[0];
            if (user.Length > 64) return false;
            if (user.StartsWith(".") || user.EndsWith(".") || user.Contains("..")) return false;
            if (user.StartsWith("-") || user.EndsWith("-") || user.Contains("--")) return false;
            if (!RegLabel.IsMatch(user)) return false;
            var domain = split[1];
            if (domain.Length > 253) return false;
            var domainParts = domain.Split(new[] { "." }, StringSplitOptions.None);
            if (domainParts.Length <= 1 || domainParts.Any(string.IsNullOrEmpty) || domainParts.Any(d => d.Length > 63)) return false;
            if (domainParts.Where((t, i) => i + 1 < domainParts.Length ? !RegLabel.IsMatch(t) : !RegDomainLast.IsMatch(t)).Any()) return false;
            return true;
        }
    }
}
