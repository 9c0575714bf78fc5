using System;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    /// <summary>
    /// An attachment of a SendEmailCommand.
    /// </summary>
    [Serializable]
    public class MailFile
    {
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
        public string ContentType { get; set; }
    }
}
