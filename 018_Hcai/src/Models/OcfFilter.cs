/*
 * Criteria for selecting OCF documents: an optional date range, a client, a type, specific
 * documents and an HCAI-number switch.
 */
using System;
using System.Collections.Generic;

namespace Hcai.Models
{
    public class OcfFilter
    {
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public int ClientId { get; set; }
        public string OcfType { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so items can be added to it right away.
        /// </summary>
        public List<OcfDocInfo> FixDocs { get; set; } = new List<OcfDocInfo>();
        public bool IgnoreHcaiNumber { get; set; }
    }
}
