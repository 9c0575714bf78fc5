using BaseInfrastructure.Errors.AbstractLayer;
using System;
using System.Runtime.Serialization;

namespace BaseInfrastructure.Log
{
    /// <summary>
    /// Stored as XML with the type name as root element; ProcessName also begins the file name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcessErrorLogItem : AbstractErrorItem
    {
        [DataMember]
        public String ProcessName { get; set; }
    }
}
