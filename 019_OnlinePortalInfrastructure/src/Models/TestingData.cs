using System;
using System.Runtime.Serialization;

namespace OnlinePortalInfrastructure.Models
{
    /// <summary>
    /// "Клас використовуємий для тестування"
    /// </summary>
    [Serializable]
    [DataContract]
    public class TestingData
    {
        /// <summary>
        /// "Id переданих даних на сервер"
        /// </summary>
        [DataMember]
        public String TestId { get; set; }

        /// <summary>
        /// "Передані дані"
        /// </summary>
        [DataMember]
        public String Data { get; set; }
    }
}
