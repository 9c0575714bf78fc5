/*
 * Maps a service code group keyed by the double GroupID. It holds a description, a type, a
 * nullable ApplyTo, and a text id beside a virtual EClaimsSystemCode navigation.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class ServiceCodesGroup
    {
        public double GroupID { get; set; }
        public string GroupDescription { get; set; }
        public string Type { get; set; }
        public short? ApplyTo { get; set; }
        public string eClaimsSystemCodeId { get; set; }
        public virtual EClaimsSystemCode EClaimsSystemCode { get; set; }
    }
}
