/*
 * Base record for every logged error: the time it happened, the short message and the full
 * exception text. Each subclass adds its own context fields and is written to and read from XML
 * files by LogManager.
 */
using System;
using System.Runtime.Serialization;

namespace BaseInfrastructure.Errors.AbstractLayer
{
    [Serializable]
    [DataContract]
    public abstract class AbstractErrorItem
    {
        #region Atributos
        [DataMember]
        public DateTime TimeStamp { get; set; }
        [DataMember]
        public String Message { get; set; }
        [DataMember]
        public String FullContent { get; set; }
        #endregion
    }
}
