/*
 * Tracks sync completion for each patient; a null CompletedOn means no completion time is
 * recorded.
 */
using System;

namespace Veldenia.Models
{
    public class EM_MailChimpSyncStatus
    {
        public int ID { get; set; }
        public long PatientId { get; set; }
        public Nullable<System.DateTime> CompletedOn { get; set; }
    }
}
