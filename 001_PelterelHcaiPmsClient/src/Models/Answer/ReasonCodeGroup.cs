/*
 * Reason code, description and other description, joined with '|' by ToString and split back into
 * a group by Parse.
 */
using System;
using System.Linq;

namespace Pelterel.HcaiPms.Client.Models.Answer
{
    [Serializable]
    public class ReasonCodeGroup
    {
        public string ReasonCode { get; set; }
        public string ReasonCodeDesc { get; set; }
        public string OtherReasonCodeDesc { get; set; }
        public override string ToString() => ReasonCode + "|" + ReasonCodeDesc + "|" + OtherReasonCodeDesc;

        public static ReasonCodeGroup Parse(string reason)
        {
            // All three parts empty, which is what ToString gives for a group with nothing set,
            // returns null instead of a group.
            if (reason == "||")
            {
                return null;
            }

            // A null string throws here. The input needs at least two '|', or values[1] or
            // values[2] throws. Example: "A1|Late|" gives ReasonCode A1, ReasonCodeDesc Late and
            // an empty OtherReasonCodeDesc.
            string[] values = reason.Split('|').ToArray();

            var result = new ReasonCodeGroup
            {
                ReasonCode = values[0],
                ReasonCodeDesc = values[1],
                OtherReasonCodeDesc = values[2]
            };

            return result;
        }
    }
}
