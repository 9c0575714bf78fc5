/*
 * Data contract carrying a single email address as a request parameter.
 */
using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    [Serializable]
    [DataContract]
    public class EmailParameter
    {
        [DataMember]
        public String Email { get; set; }
    }
}
