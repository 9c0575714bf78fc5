/*
 * Pairs an ErrorResult with the returned facility lines; both start null.
 */
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class FacilitiesResultModel
    {
        public ErrorResult Error { get; set; }
        public IList<FacilityLineModel> Facilities { get; set; }
    }
}
