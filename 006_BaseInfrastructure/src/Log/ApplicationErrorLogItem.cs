/*
 * Error record for a failure in a component of an application. It adds the application name, the
 * component name and a caller-chosen error type, and RegisterApplicationError fills it in.
 */
using BaseInfrastructure.Errors.AbstractLayer;
using System;
using System.Runtime.Serialization;

namespace BaseInfrastructure.Log
{
    [Serializable]
    [DataContract]
    public class ApplicationErrorLogItem : AbstractErrorItem
    {
        [DataMember]
        public String ApplicationName { get; set; }
        [DataMember]
        public String ApplicationComponentName { get; set; }
        [DataMember]
        public String ErrorType { get; set; }
    }
}
