/*
 * Records one error message against an OCFID and OCFType, with a nullable byte IsResolved flag and
 * a CreateDateTime that is DateTime.MinValue if never set.
 */
namespace Veldenia.Models
{
    using System;
    
    public partial class HCAIErrorLog
    {
        public decimal HErrorID { get; set; }
        public double OCFID { get; set; }
        public string OCFType { get; set; }
        public string ErrorMsg { get; set; }
        public Nullable<byte> IsResolved { get; set; }
        public System.DateTime CreateDateTime { get; set; }
    }
}
