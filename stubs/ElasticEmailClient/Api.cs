// Stand-in for the Elastic Email v2 C# client (distributed as source, served by no registry): the calls the
// broadcast mailer makes, sent as form posts to ApiUri; each answer is the JSON {"success":..,"data":..,"error":..}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ElasticEmailClient.ApiTypes;
using Newtonsoft.Json.Linq;

namespace ElasticEmailClient
{
    public class ApplicationException : Exception
    {
        public ApplicationException(string message) : base(message) { }
    }

    public static class Api
    {
        public static string ApiKey { get; set; }
        public static string ApiUri { get; set; } = "https://api.elasticemail.com/v2/";

        internal static async Task<JToken> Post(string action, IEnumerable<KeyValuePair<string, string>> values, IEnumerable<FileData> files = null)
        {
            using (var client = new HttpClient())
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StringContent(ApiKey ?? string.Empty), "apikey");
                foreach (var value in values.Where(v => v.Value != null))
                    content.Add(new StringContent(value.Value), value.Key);
                foreach (var file in files ?? Enumerable.Empty<FileData>())
                    content.Add(new ByteArrayContent(file.Content ?? new byte[0]), "attachments", file.FileName);
                var response = await client.PostAsync(ApiUri.TrimEnd('/') + "/" + action, content);
                var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                if (answer.Value<bool?>("success") != true)
                    throw new ApplicationException(answer.Value<string>("error") ?? response.ReasonPhrase);
                return answer["data"];
            }
        }

        public static class Account
        {
            public static async Task<ApiTypes.Account> LoadInfoAsync() =>
                (await Post("account/load", new Dictionary<string, string>()))?.ToObject<ApiTypes.Account>();

            public static async Task<ApiTypes.Account> ProfileOverviewAsync() =>
                (await Post("account/profileoverview", new Dictionary<string, string>()))?.ToObject<ApiTypes.Account>();

            public static async Task<AccountSendStatus> GetAccountAbilityToSendEmailAsync() =>
                (AccountSendStatus)Enum.Parse(typeof(AccountSendStatus), (string)await Post("account/getaccountabilitytosendemail", new Dictionary<string, string>()), true);
        }

        public static class Email
        {
            /// <summary>
            /// Sends the message to each address of to; returns the transaction id.
            /// </summary>
            public static async Task<string> SendAsync(string subject = null, string from = null, string fromName = null, string sender = null,
                string senderName = null, string msgFrom = null, string msgFromName = null, string replyTo = null, string replyToName = null,
                IEnumerable<string> to = null, IEnumerable<string> msgTo = null, IEnumerable<string> msgCC = null, IEnumerable<string> msgBcc = null,
                IEnumerable<string> lists = null, IEnumerable<string> segments = null, string mergeSourceFilename = null, string dataSource = null,
                string channel = null, string bodyHtml = null, string bodyText = null, string charset = null, string charsetBodyHtml = null,
                string charsetBodyText = null, EncodingType encodingType = EncodingType.None, string template = null,
                IEnumerable<FileData> attachmentFiles = null, Dictionary<string, string> headers = null, string postBack = null,
                Dictionary<string, string> merge = null, string timeOffSetMinutes = null, string poolName = null, bool isTransactional = false,
                IEnumerable<string> attachments = null, bool? trackOpens = null, bool? trackClicks = null)
            {
                // Only subject, from, fromName, replyTo, to, the two bodies, encodingType and
                // isTransactional are posted, with attachmentFiles sent as files. Every other
                // argument, such as msgTo, msgCC, merge, headers, template or trackClicks, is
                // ignored here, whereas the Elastic Email client posts each one that is given.
                var values = new Dictionary<string, string>
                {
                    ["subject"] = subject, ["from"] = from, ["fromName"] = fromName, ["replyTo"] = string.IsNullOrEmpty(replyTo) ? null : replyTo,
                    ["to"] = to == null ? null : string.Join(";", to), ["bodyHtml"] = bodyHtml, ["bodyText"] = string.IsNullOrEmpty(bodyText) ? null : bodyText,
                    ["encodingType"] = ((int)encodingType).ToString(), ["isTransactional"] = isTransactional.ToString().ToLowerInvariant()
                };
                return (string)(await Post("email/send", values, attachmentFiles))?["transactionid"];
            }
        }
    }
}
