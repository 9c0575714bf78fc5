/*
 * Pairs an ErrorResult with the insurer lines and their branches; both start null.
 */
using System;
using System.Collections.Generic;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class InsurerResponseModel
    {
        public ErrorResult Error { get; set; }
        public IList<InsurerLineModel> Insurers { get; set; }
    }
}
