/*
 * One recipient of a broadcast: display name, send-to address, an optional patient ID and a type.
 */
using System;

namespace Veldenia.Models
{
    public class EM_BroadcastRecipients
    {
        public int ID { get; set; }
        public int BroadcastID { get; set; }
        public string RecepientName { get; set; }
        public string SendTo { get; set; }
        public Nullable<long> PatientID { get; set; }
        /// <summary>
        /// Nullable bool, so it has three states: null, true or false.
        /// </summary>
        public Nullable<bool> IsSuccess { get; set; }
        public string Type { get; set; }

        public virtual EM_Broadcast EM_Broadcast { get; set; }
    }
}
