/*
 * Plain Serializable records that PostMarkHelper fills from PostMark's outbound-message answers:
 * one log row per sent message, and one message's bodies with its delivery events.
 */
using System;

namespace MailerSmtp.Model
{
    /// <summary>
    /// One sent message of a PostMark stream's log.
    /// </summary>
    [Serializable]
    public class MailLogItem
    {
        public string MessageId { get; set; }
        /// <summary>
        /// The token the row was listed with; GetMessageDetails needs it together with MessageId to
        /// fetch that message.
        /// </summary>
        public string ServerToken { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Status { get; set; }
        public DateTime ReceivedAt { get; set; }
    }

    /// <summary>
    /// A sent message with its body and delivery events.
    /// </summary>
    [Serializable]
    public class MessageDetails
    {
        public string MessageId { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string HtmlBody { get; set; }
        public string TextBody { get; set; }
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public MailMessageEvent[] Events { get; set; } = new MailMessageEvent[0];
    }

    [Serializable]
    public class MailMessageEvent
    {
        public string Type { get; set; }
        public string Recipient { get; set; }
        public DateTime ReceivedAt { get; set; }
        public string Details { get; set; }
    }
}
