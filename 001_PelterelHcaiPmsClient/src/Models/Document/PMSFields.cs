/*
 * Four string keys naming the document, the patient, and the PMS software and its version; each is
 * null until set.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models.Document
{
    [Serializable]
    public class PMSFields
    {
        public string PMSDocumentKey { get; set; }
        public string PMSPatientKey { get; set; }
        public string PMSSoftware { get; set; }
        public string PMSVersion { get; set; }
    }
}
