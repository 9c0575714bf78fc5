// Stands in for MailChimp's REST API 3.0 (an outside server): the calls BroadcastServiceLib.POCO.MailChimpService makes
// to check a key and to read the account's lists and their merge fields (and add one), over plain HTTP on loopback.
// It checks the basic-auth password against its own key, keeps the lists of its setting and the merge fields added to
// them. Run: mono MailChimpServer.exe (settings "Port", "ApiKey", "AccountName", "Lists").
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MailChimpServer
{
    public static class Program
    {
        public static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var port = int.Parse(settings["Port"]);
            Start(port, settings["ApiKey"], settings["AccountName"], settings["Lists"].Split(';'));
            Console.WriteLine($"MailChimp on port {port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string apiKey, string accountName, string[] lists)
        {
            // Each list keeps its merge fields; a new list has the first and last name.
            var fields = lists.ToDictionary(Id, name => new List<JObject>
            {
                new JObject { ["merge_id"] = 1, ["tag"] = "FNAME", ["name"] = "First Name", ["type"] = "text" },
                new JObject { ["merge_id"] = 2, ["tag"] = "LNAME", ["name"] = "Last Name", ["type"] = "text" }
            });
            var password = apiKey.Split('-')[0];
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
                    var auth = request.Headers["Authorization"] ?? string.Empty;
                    var credentials = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) : string.Empty;
                    var route = Regex.Match(request.Url.AbsolutePath, @"/3\.0/(lists(/([^/]+)/merge-fields)?)?/?$");
                    var list = route.Groups[3].Value;
                    var (status, answer) =
                        credentials.Substring(credentials.IndexOf(':') + 1) != password ? (401, Error("API Key Invalid", "The API key is not valid.")) :
                        !route.Success ? (404, Error("Resource Not Found", request.Url.AbsolutePath)) :
                        !route.Groups[1].Success ? (200, new JObject { ["account_id"] = Id(apiKey), ["account_name"] = accountName }) :
                        !route.Groups[2].Success ? (200, new JObject { ["lists"] = new JArray(lists.Select(l => new JObject { ["id"] = Id(l), ["name"] = l })), ["total_items"] = lists.Length }) :
                        !fields.ContainsKey(list) ? (404, Error("Resource Not Found", "The list " + list + " does not exist.")) :
                        request.HttpMethod == "POST" ? AddField(fields[list], JObject.Parse(new StreamReader(request.InputStream).ReadToEnd())) :
                        (200, new JObject { ["merge_fields"] = new JArray(fields[list]) });
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    var bytes = Encoding.UTF8.GetBytes(answer.ToString());
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static (int, JObject) AddField(List<JObject> fields, JObject field)
        {
            lock (fields)
            {
                if (fields.Any(f => (string)f["tag"] == (string)field["tag"]))
                    return (400, Error("Invalid Resource", $"A merge field with the tag \"{field["tag"]}\" already exists."));
                field["merge_id"] = fields.Count + 1;
                fields.Add(field);
                return (200, field);
            }
        }

        private static JObject Error(string title, string detail) => new JObject { ["title"] = title, ["detail"] = detail };

        /// <summary>A MailChimp-style id (10 hex digits) derived from a name or key.</summary>
        private static string Id(string text) =>
            string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Take(5).Select(b => b.ToString("x2")));
    }
}
