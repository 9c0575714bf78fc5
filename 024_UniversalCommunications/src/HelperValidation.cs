using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace UniversalCommunications
{
    public static class HelperValidation
    {
        private static readonly Regex RegLabel = new Regex(@"^[!#$%&'*+-/=?^_`{|}~.a-zA-Z0-9]{1,}$", RegexOptions.IgnoreCase);
        private static readonly Regex RegDomainLast = new Regex(@"^[a-zA-Z]{2,4}$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Перевести текст ошибки для вывода в лог
        /// </summary>
        static public string ExtendedMessage(this Exception ex)
        {
            var res = string.Empty;
            for (var iter = ex; iter != null; iter = iter.InnerException)
            {
                if (!string.IsNullOrEmpty(res))
                    res += Environment.NewLine;
                res += iter.Message;
            }
            return res;
        }

        /// <summary>
        /// Выполнить проверку email по международному стандарту регулярных выражений (maximum 255 chars)
        /// The email you provided(X) is not valid. Contents of email:
        /// - must contain @ symbol
        /// - must contain two parts split by dot(.)  
        /// - must contain first part with length between 1 and 64 and second part with length between 1 and 253
        /// -- Domain label(s) length must not exceed 64.Whole domain length must not exceed 253.
        /// -- Local(hostname or any) label(s) length must not exceed 63.
        /// -- Local(hostname or any) part must not contain symbols exept(!#$%&'*+-/=?^_`{|}~.a-zA-Z0-9)
        /// --- Local(hostname or any) part must not start or end with below symbols(.-)
        /// --- Local(hostname or any) part must not have a sequence of . or -
        /// -- Domain top level consist of 2 or more labels splitted by . and last one have 2-4 valid characters (a-zA-Z)
        /// -- Leading and trailing white spaces are considered part of the address
        /// </summary>
        static public bool ValidateEmail(this string email)
        {
            // проверка на NUll
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }

            // ограничения в 255 символов
            if (email.Length > 255)
            {
                return false;
            }

            // business label should be divided to two parts
            // each part must be in defined length border
            // also part should not be empty
            var parts = email.Split(new[] { "@" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || parts.Any(string.IsNullOrEmpty))
            {
                return false;
            }

            // business and local part should appear correct to target spec
            var label = parts[0];

            // label length should not exceed 64
            if (label.Length > 64)
            {
                return false;
            }

            // user and domain labels should not start or end with - or .
            if (label.StartsWith(".") || label.EndsWith(".") || label.Contains(".."))
            {
                return false;
            }

            // user and domain labels should not start or end with - or .
            if (label.StartsWith("-") || label.EndsWith("-") || label.Contains("--"))
            {
                return false;
            }

            if (!RegLabel.IsMatch(label))
            {
                return false;
            }


            // domain should appear correct to target spec
            var domain = parts[1];

            // domain length should not exceed 253
            if (domain.Length > 253)
            {
                return false;
            }

            // domain should be divided to two parts at least
            // and labels should be in defined length border (64)
            var domainParts = domain.Split(new[] { "." }, StringSplitOptions.None);
            if (domainParts.Length <= 1 || domainParts.Any(string.IsNullOrEmpty) || domainParts.Any(d => d.Length > 63))
            {
                return false;
            }

            // check label and top domain level
            for (var i = 0; i < domainParts.Length; i++)
            {
                var currentLabel = domainParts[i];

                if (i + 1 < domainParts.Length) // if it is some label
                {
                    if (!RegLabel.IsMatch(currentLabel))
                    {
                        return false;
                    }
                }
                else if (!RegDomainLast.IsMatch(currentLabel)) // if it is top domain level
                {
                    return false;
                }
            }

            return true;
        }
    }
}
