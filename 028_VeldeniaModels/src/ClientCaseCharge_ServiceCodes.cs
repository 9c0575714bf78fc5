/*
 * Pairs a client case charge with its service codes, which start as an empty set rather than null.
 */
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class ClientCaseCharge_ServiceCodes
    {
        public ClientCaseCharge ClientCaseCharge { get; set; }
        public ICollection<OhipServiceCode> ServiceCodes { get; set; } = new HashSet<OhipServiceCode>();

    }
}
