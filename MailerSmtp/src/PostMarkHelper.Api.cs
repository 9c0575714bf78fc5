/*
 * Wraps the PostMark REST API in static methods that each build one request and hand it to Call.
 * Call adds the server or account token header, sends the body as JSON and parses the answer into
 * a JObject. It turns any non-200 answer or nonzero ErrorCode into false with an error text. Call
 * also stores the HTTP status in a per-thread field, which CheckServer and CheckStreamState read
 * right after their own call to tell a missing server or stream from other failures.
 * CheckStreamState falls back to CreateStream, which looks a stream up by its derived id before
 * creating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MailerSmtp.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace MailerSmtp
{
    /// <summary>
    /// The PostMark REST calls: sending, the clinic's server and its message streams, and the outbound log.
    /// </summary>
    public static partial class PostMarkHelper
    {
        public static string ApiUrl { get; set; } = "https://api.postmarkapp.com";

        public static bool SendViaPostMark(string serverToken, string streamId, string replyTo, string fromName, string subject, string body,
            string to, bool isHtml, List<AttachmentInfo> attachments, ref string error)
        {
            // To becomes a comma list: "a; b," turns into "a,b". Only one of HtmlBody or TextBody
            // is sent, chosen by isHtml. Attachments without content are dropped, and the rest go
            // as Base64 with the fixed type application/octet-stream.
            var message = new Dictionary<string, object>
            {
                ["From"] = fromName,
                ["To"] = string.Join(",", (to ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim())),
                ["Subject"] = subject,
                [isHtml ? "HtmlBody" : "TextBody"] = body,
                ["MessageStream"] = streamId,
                ["Attachments"] = (attachments ?? new List<AttachmentInfo>()).Where(a => a?.FileContent != null)
                    .Select(a => new { Name = a.ShortFileName, Content = Convert.ToBase64String(a.FileContent), ContentType = "application/octet-stream" }).ToArray()
            };
            if (!string.IsNullOrWhiteSpace(replyTo))
                message["ReplyTo"] = replyTo;
            // The answer body is not needed; error gets PostMark's message on failure and null on
            // success.
            return Call(Method.POST, "/email", serverToken, false, message, out _, out error);
        }

        /// <summary>
        /// True when the server of the token exists, false when PostMark no longer knows the token, null when the check failed.
        /// </summary>
        public static bool? CheckServer(string serverToken, out string error)
        {
            if (Call(Method.GET, "/server", serverToken, false, null, out _, out error))
                return true;
            // LastStatus still holds the status of the call just above on this thread: 401 or 404
            // means the token is no longer known, and any other status leaves the outcome open.
            return LastStatus == HttpStatusCode.Unauthorized || LastStatus == HttpStatusCode.NotFound ? false : (bool?)null;
        }

        /// <summary>
        /// Creates a server under the account (PostMarkAccountToken) and gives its API token.
        /// </summary>
        public static bool CreateServer(string serverName, ref string serverToken, ref string error)
        {
            // Uses the account token header, not a server token; the created server's first
            // ApiTokens entry becomes serverToken, and false is returned when there is none.
            if (!Call(Method.POST, "/servers", PostMarkAccountToken, true, new { Name = serverName }, out var answer, out error))
                return false;
            serverToken = answer["ApiTokens"]?.FirstOrDefault()?.ToString();
            return !string.IsNullOrEmpty(serverToken);
        }

        /// <summary>
        /// Creates the stream named streamName (its id is the name in lower case with dashes); created tells whether it is new.
        /// </summary>
        public static bool CreateStream(string serverToken, string streamName, string description, bool isBroadcast, ref string streamId, ref string error, ref bool created)
        {
            // Example: "Clinic News & Offers!" becomes "clinic-news-offers": each run of
            // characters other than lower-case letters and digits turns into one dash, and edge
            // dashes are trimmed.
            var id = Regex.Replace((streamName ?? string.Empty).ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
            // Cut to 30 characters and trimmed again, since the cut can end on a dash.
            id = id.Substring(0, Math.Min(30, id.Length)).Trim('-');
            // An existing stream with that id is reused; created stays as passed and error is left
            // unchanged.
            if (Call(Method.GET, "/message-streams/" + id, serverToken, false, null, out _, out _))
            {
                streamId = id;
                return true;
            }
            var stream = new { ID = id, Name = streamName, Description = description, MessageStreamType = isBroadcast ? "Broadcasts" : "Transactional" };
            if (!Call(Method.POST, "/message-streams", serverToken, false, stream, out var answer, out error))
                return false;
            streamId = (string)answer["ID"] ?? id;
            created = true;
            return true;
        }

        /// <summary>
        /// True when the stream can be used; newId is set when an archived or missing stream was replaced by a new one.
        /// </summary>
        public static bool CheckStreamState(string serverToken, string streamId, string streamName, string description, bool isBroadcast, out string newId, out string error)
        {
            newId = null;
            var found = Call(Method.GET, "/message-streams/" + streamId, serverToken, false, null, out var answer, out error);
            // A stream that is found and has no ArchivedAt is usable as it is; an archived one
            // falls through to replacement.
            if (found && string.IsNullOrEmpty((string)answer?["ArchivedAt"]))
                return true;
            // Only a stream that is archived or unknown (404, 422) is replaced; other failures are reported.
            if (!found && LastStatus != HttpStatusCode.NotFound && (int)LastStatus != 422)
                return false;
            string id = null;
            bool created = false;
            // Clears the error of the failed lookup, so a successful replacement reports none.
            error = null;
            // When a streamId was given, the new name gets a space and a ten-digit yyMMddHHmm
            // stamp; with a null streamId the plain name is used.
            if (!CreateStream(serverToken, streamName + (streamId == null ? string.Empty : " " + DateTime.Now.ToString("yyMMddHHmm")), description, isBroadcast, ref id, ref error, ref created))
                return false;
            newId = id;
            return true;
        }

        public static MailLogItem[] GetEventLog4Stream(string serverToken, string streamId, int offset, int count, string recipient, string subject, out int totalCount, out string error)
        {
            totalCount = 0;
            // offset and count page through the log; the recipient and subject filters are
            // appended only when given, every value is URL-escaped, and a null streamId becomes an
            // empty filter.
            var query = $"/messages/outbound?count={count}&offset={offset}&messagestream={Uri.EscapeDataString(streamId ?? string.Empty)}" +
                        (string.IsNullOrEmpty(recipient) ? string.Empty : "&recipient=" + Uri.EscapeDataString(recipient)) +
                        (string.IsNullOrEmpty(subject) ? string.Empty : "&subject=" + Uri.EscapeDataString(subject));
            if (!Call(Method.GET, query, serverToken, false, null, out var answer, out error))
                return new MailLogItem[0];
            // TotalCount is the number of all matches, for paging, not the length of this page; a
            // missing field gives 0.
            totalCount = (int?)answer["TotalCount"] ?? 0;
            // Missing Messages or Recipients give empty results, and a missing ReceivedAt becomes
            // DateTime.MinValue.
            return (answer["Messages"] ?? new JArray()).Select(m => new MailLogItem
            {
                MessageId = (string)m["MessageID"],
                ServerToken = serverToken,
                To = string.Join(", ", (m["Recipients"] ?? new JArray()).Select(r => (string)r)),
                Subject = (string)m["Subject"],
                Status = (string)m["Status"],
                ReceivedAt = (DateTime?)m["ReceivedAt"] ?? DateTime.MinValue
            }).ToArray();
        }

        public static MessageDetails GetMessageDetails(string serverToken, string messageId, out string error)
        {
            if (!Call(Method.GET, $"/messages/outbound/{messageId}/details", serverToken, false, null, out var m, out error))
                return null;
            // Each event's Details stays compact JSON text rather than being parsed.
            return new MessageDetails
            {
                MessageId = (string)m["MessageID"],
                From = (string)m["From"],
                To = string.Join(", ", (m["Recipients"] ?? new JArray()).Select(r => (string)r)),
                Subject = (string)m["Subject"],
                HtmlBody = (string)m["HtmlBody"],
                TextBody = (string)m["TextBody"],
                Events = (m["MessageEvents"] ?? new JArray()).Select(e => new MailMessageEvent
                {
                    Type = (string)e["Type"],
                    Recipient = (string)e["Recipient"],
                    ReceivedAt = (DateTime?)e["ReceivedAt"] ?? DateTime.MinValue,
                    Details = e["Details"]?.ToString(Formatting.None)
                }).ToArray()
            };
        }

        /// <summary>
        /// Per thread, so a caller that reads it right after its own Call sees that call's status
        /// even while other threads call PostMark.
        /// </summary>
        [ThreadStatic]
        private static HttpStatusCode LastStatus;

        /// <summary>
        /// One API call; false with PostMark's message (or the transport error) when it is not answered with 200.
        /// </summary>
        private static bool Call(Method method, string resource, string token, bool accountToken, object body, out JObject answer, out string error)
        {
            answer = null;
            var client = new RestClient(ApiUrl);
            var request = new RestRequest(resource, method);
            request.AddHeader("Accept", "application/json");
            // A null token is sent as an empty header value.
            request.AddHeader(accountToken ? "X-Postmark-Account-Token" : "X-Postmark-Server-Token", token ?? string.Empty);
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            var response = client.Execute(request);
            LastStatus = response.StatusCode;
            try
            {
                // An answer that is not JSON is ignored and leaves answer null, so the status
                // alone decides the result.
                answer = string.IsNullOrEmpty(response.Content) ? null : JObject.Parse(response.Content);
            }
            catch (JsonException)
            {
            }
            // Success needs both HTTP 200 and an ErrorCode that is absent or 0.
            if (response.StatusCode == HttpStatusCode.OK && ((int?)answer?["ErrorCode"] ?? 0) == 0)
            {
                error = null;
                return true;
            }
            // The error text prefers PostMark's Message, then the transport error, then the status
            // description.
            error = (string)answer?["Message"] ?? response.ErrorMessage ?? response.StatusDescription ?? "PostMark call failed";
            return false;
        }
    }
}
