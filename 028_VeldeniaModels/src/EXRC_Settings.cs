/*
 * Holds login and trial request details for one entity, along with a computed IsSubmitted flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldenia.Models
{
    public class EXRC_Settings
    {
        public int Id { get; set; }
        public string entity { get; set; }
        public string clm_id { get; set; }
        public string login { get; set; }
        public string password { get; set; }
        public int exerciseType { get; set; }
        public int physiotecApiType { get; set; }
        public string trialClinicName { get; set; }
        public string trialContactName { get; set; }
        public string trialClinicAddress { get; set; }
        public string trialClinicEmail { get; set; }
        public string trialClinicSite { get; set; }
        public int? trialNumberLics { get; set; }
        public DateTime? trialDateSubmit { get; set; }
        public bool? trialIsSended { get; set; }
        public string trialUniqueKey { get; set; }
        public string trialPhone { get; set; }


        /// <summary>
        /// Submission is judged only by trialDateSubmit having a value, regardless of
        /// trialIsSended, so a set date with trialIsSended null still reads as submitted. NotMapped
        /// keeps this derived flag out of storage.
        /// </summary>
        [NotMapped]
        public bool IsSubmitted => trialDateSubmit.HasValue;
    }
}
