// Stands in for PostMark's REST API (an outside mail server): the calls MailerSmtp.PostMarkHelper makes to send a
// message (POST /email) and to read a sent message's details by id, over plain HTTP on loopback. It keeps each message
// it is sent, refuses a wrong server token and a recipient without '@'. Run: mono PostMarkServer.exe (settings "Port", "ServerToken").
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace PostMarkServer
{
    public static class Program
    {
        public static void Main()
        {
            var port = int.Parse(ConfigurationManager.AppSettings["Port"]);
            Start(port, ConfigurationManager.AppSettings["ServerToken"]);
            Console.WriteLine($"PostMark on port {port}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>The messages it keeps, by id.</summary>
        public static readonly Dictionary<string, JObject> Messages = new Dictionary<string, JObject>();

        public static HttpListener Start(int port, string serverToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                    var request = context.Request;
                    var details = Regex.Match(request.Url.AbsolutePath, "^/messages/outbound/([^/]+)/details$");
                    var (status, answer) =
                        request.Headers["X-Postmark-Server-Token"] != serverToken ? (401, Error(10, "The server token is not valid.")) :
                        request.HttpMethod == "POST" && request.Url.AbsolutePath == "/email" ? Send(JObject.Parse(new StreamReader(request.InputStream).ReadToEnd())) :
                        details.Success ? Find(details.Groups[1].Value) :
                        (404, Error(404, "Not found: " + request.Url.AbsolutePath));
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    var bytes = Encoding.UTF8.GetBytes(answer.ToString());
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static (int, JObject) Send(JObject email)
        {
            var recipients = ((string)email["To"] ?? string.Empty).Split(',').Select(a => a.Trim()).ToArray();
            var invalid = recipients.FirstOrDefault(a => !a.Contains("@"));
            if (invalid != null)
                return (422, Error(300, $"Invalid 'To' address: '{invalid}'."));
            var id = Guid.NewGuid().ToString();
            lock (Messages)
                Messages[id] = new JObject
                {
                    ["MessageID"] = id, ["From"] = email["From"], ["Recipients"] = new JArray(recipients), ["Subject"] = email["Subject"],
                    ["HtmlBody"] = email["HtmlBody"], ["TextBody"] = email["TextBody"], ["MessageStream"] = email["MessageStream"],
                    ["ReceivedAt"] = DateTime.Now, ["MessageEvents"] = new JArray()
                };
            Console.WriteLine($"kept {id} to {email["To"]}");
            return (200, new JObject { ["To"] = email["To"], ["SubmittedAt"] = DateTime.Now, ["MessageID"] = id, ["ErrorCode"] = 0, ["Message"] = "OK" });
        }

        private static (int, JObject) Find(string id)
        {
            lock (Messages)
                return Messages.TryGetValue(id, out var message) ? (200, message) : (422, Error(701, "This message was not found."));
        }

        private static JObject Error(int code, string message) => new JObject { ["ErrorCode"] = code, ["Message"] = message };
    }
}
