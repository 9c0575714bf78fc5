/*
 * Combines a client, case, province and mailbox speciality for OHIP search results and reports
 * what the client record lacks. MissingToolTip checks Client fields and OhipProvCode and puts each
 * problem on its own line. Errors checks only the province code. Both return null rather than an
 * empty string when nothing is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public class SearchClientForOhip : AbstractEntity
    {
        public OhipEdtMailboxSpeciality MailboxSpeciality { get; set; }

        public Client_Case ClientCase { get; set; }

        public Client Client { get; set; }

        public Province Province { get; set; }

        public string OhipProvCode { get; set; }

        public string MissingToolTip
        {
            get
            {
                List<string> missingValue = new List<string>();
                // Client must be set before this property is read, since every check except the
                // province one dereferences it.
                if (!Client.DOB.HasValue)
                {
                    missingValue.Add("DOB is missing");
                }
                if (Client.OhipExpireDate.HasValue)
                {
                    // An expiry date is listed only when it is three or more days before today.
                    // For example, with today the 10th, an expiry on the 7th is listed but one on
                    // the 8th is not, and a null expiry is never listed.
                    if (Client.OhipExpireDate.Value <= DateTime.Today.AddDays(-3))
                    {
                        missingValue.Add($"Ohip HC ExpireDate: {Client.OhipExpireDate.Value:d}");
                    }
                }
                if (string.IsNullOrEmpty(OhipProvCode))
                {
                    missingValue.Add("Province code is missing");
                }
                if (string.IsNullOrEmpty(Client.OHIPNumber))
                {
                    missingValue.Add("The patient registration number is missing");
                }

                return missingValue.Any() ? string.Join(Environment.NewLine, missingValue) : null;
            }
        }

        public string Errors
        {
            get
            {
                List<string> missingValue = new List<string>();
                if (string.IsNullOrEmpty(OhipProvCode))
                {
                    missingValue.Add("Province code is missing");
                }

                return missingValue.Any() ? string.Join(Environment.NewLine, missingValue) : null;
            }
        }
    }
}
