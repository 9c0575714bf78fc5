using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class ServiceCodesGroup
    {
        public double GroupID { get; set; }
        public string GroupDescription { get; set; }
        public string Type { get; set; }
        public string ApplyTo { get; set; }
        public int? eClaimsSystemCodeId { get; set; }
        public virtual EClaimsSystemCode EClaimsSystemCode { get; set; }
    }
}
