/*
 * Error record for a networked component: it names the component, the member and the port
 * involved. RegisterInternetworkError fills it in and names the file after the component.
 */
using BaseInfrastructure.Errors.AbstractLayer;
using System;
using System.Runtime.Serialization;

namespace BaseInfrastructure.Log
{
    [Serializable]
    [DataContract]
    public class InternetworkErrorLogItem : AbstractErrorItem
    {
        [DataMember]
        public String Component { get; set; }
        [DataMember]
        public String Member { get; set; }
        [DataMember]
        public Int32 Port { get; set; }
    }
}
