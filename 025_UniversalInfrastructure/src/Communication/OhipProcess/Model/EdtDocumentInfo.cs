/*
 * Serializable description of a document: resource id, name, file resource type and modification
 * time.
 */
using System;

namespace UniversalInfrastructure.Communication.OhipProcess.Model
{
    [Serializable]
    public class EdtDocumentInfo
    {
        public string ResourceId { get; set; }
        public string Name { get; set; }
        public string FileResourceType { get; set; }
        public DateTime Modified { get; set; }
    }
}
