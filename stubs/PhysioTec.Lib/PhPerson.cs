// Stand-in for PhysioTec.Lib.Model.PhPerson (PhysioTec.Lib, not served by any registry): a Physiotec user or
// client as the service hands it back, binary-serialized, in the Exercise*Command results.
using System;

namespace PhysioTec.Lib.Model
{
    [Serializable]
    public class PhPerson
    {
        public string Id { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
        public string Locale { get; set; }
    }
}
