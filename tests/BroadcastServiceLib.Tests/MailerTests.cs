/*
 * Tests the SMTP and PostMark mail helpers against servers on loopback. SmtpServer takes a single
 * SMTP session and returns the DATA text it read. PostMark runs an HttpListener that passes each
 * request and body to a handler and writes back its status and JSON answer. PostMarkHelper.ApiUrl
 * is static, so each test points it at its own port and restores the old value in finally. Every
 * test uses a different port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MailerSmtp;
using MailerSmtp.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BroadcastServiceLib.Tests
{
    public class MailerTests
    {
        /// <summary>
        /// A one-message SMTP server on loopback; gives back the DATA it received.
        /// </summary>
        private static Task<string> SmtpServer(int port)
        {
            // The listener starts before the task so the client can connect as soon as this
            // returns.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return Task.Run(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        client.ReceiveTimeout = 5000;
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        writer.WriteLine("220 test");
                        var data = new StringBuilder();
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // The verb is the text before the first space, in upper case.
                            var verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "EHLO") { writer.WriteLine("250-test"); writer.WriteLine("250 8BITMIME"); }
                            else if (verb == "DATA")
                            {
                                writer.WriteLine("354 go");
                                while ((line = reader.ReadLine()) != ".") data.AppendLine(line);
                                writer.WriteLine("250 queued");
                            }
                            else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                            else writer.WriteLine("250 ok");
                        }
                        return data.ToString();
                    }
                }
                finally
                {
                    // Stopping in finally frees the port even when the session throws.
                    listener.Stop();
                }
            });
        }

        [Fact]
        public void SmtpSendDeliversTheMessageWithItsAttachment()
        {
            var server = SmtpServer(41901);
            string error = null;
            var sent = SmtpMailKitHelper.Send("desk@clinic.test", "Clinic", "mailer@clinic.test", null, 41901, "127.0.0.1", false,
                "Reminder", "<p>See you</p>", "ann@patient.test; bob@patient.test", true,
                new List<AttachmentInfo> { new AttachmentInfo { FileName = @"C:\docs\plan.txt", FileContent = Encoding.ASCII.GetBytes("plan") } }, ref error);

            // The error string doubles as the assertion message, so a failed send shows its
            // reason.
            Assert.True(sent, error);
            Assert.True(server.Wait(5000));
            var data = server.Result;
            Assert.Contains("Subject: Reminder", data);
            Assert.Contains("ann@patient.test", data);
            Assert.Contains("bob@patient.test", data);
            Assert.Contains("Reply-To: desk@clinic.test", data);
            // The attachment is expected to appear under its file name, plan.txt.
            Assert.Contains("plan.txt", data);
        }

        [Fact]
        public void SmtpValidateReportsAClosedServer()
        {
            string error = null;
            // Nothing listens on 41903, so Validate returns false and fills error.
            Assert.False(SmtpMailKitHelper.Validate("127.0.0.1", 41903, false, false, "u", "p", ref error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Answers each request with the status and body the handler gives; collects the requests.
        /// </summary>
        private static HttpListener PostMark(int port, Func<HttpListenerRequest, string, (int, string)> handler)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Stopping the listener makes GetContext throw, which ends the loop.
                    try { context = listener.GetContext(); } catch { return; }
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var (status, answer) = handler(context.Request, body);
                    context.Response.StatusCode = status;
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public void PostMarkSendPostsTheMessageAndReportsRejections()
        {
            JObject posted = null;
            string token = null;
            // Records the token header and the posted JSON; any To containing "bad" gets a 422
            // with ErrorCode 300, anything else a 200.
            var listener = PostMark(41902, (request, body) =>
            {
                token = request.Headers["X-Postmark-Server-Token"];
                posted = JObject.Parse(body);
                return posted.Value<string>("To").Contains("bad")
                    ? (422, "{\"ErrorCode\":300,\"Message\":\"Invalid 'To' address\"}")
                    : (200, "{\"ErrorCode\":0,\"Message\":\"OK\",\"MessageID\":\"m-1\"}");
            });
            var oldUrl = PostMarkHelper.ApiUrl;
            PostMarkHelper.ApiUrl = "http://127.0.0.1:41902";
            try
            {
                string error = null;
                Assert.True(PostMarkHelper.SendViaPostMark("server-token", "outbound", "desk@clinic.test", "Clinic", "Hi", "<p>Hi</p>",
                    "ann@patient.test; bob@patient.test", true, null, ref error), error);
                Assert.Equal("server-token", token);
                // The ';'-separated recipients are posted as one comma-joined To with no spaces.
                Assert.Equal("ann@patient.test,bob@patient.test", posted.Value<string>("To"));
                Assert.Equal("outbound", posted.Value<string>("MessageStream"));
                Assert.Equal("<p>Hi</p>", posted.Value<string>("HtmlBody"));

                Assert.False(PostMarkHelper.SendViaPostMark("server-token", "outbound", null, "Clinic", "Hi", "x", "bad", false, null, ref error));
                // On a rejection the error is the Message field from the JSON reply.
                Assert.Equal("Invalid 'To' address", error);
            }
            finally
            {
                PostMarkHelper.ApiUrl = oldUrl;
                listener.Stop();
            }
        }

        [Fact]
        public void PostMarkServerCheckTellsAGoneServerFromAFailedCheck()
        {
            var listener = PostMark(41904, (request, body) => (401, "{\"ErrorCode\":10,\"Message\":\"Bad token\"}"));
            var oldUrl = PostMarkHelper.ApiUrl;
            try
            {
                PostMarkHelper.ApiUrl = "http://127.0.0.1:41904";
                // A reachable server answering 401 gives false, with its message as the error.
                Assert.False(PostMarkHelper.CheckServer("gone", out var error));
                Assert.Equal("Bad token", error);

                PostMarkHelper.ApiUrl = "http://127.0.0.1:41905";
                // With no listener on 41905 the result is null, so an unreachable server is told
                // apart from a failed check.
                Assert.Null(PostMarkHelper.CheckServer("any", out error));
            }
            finally
            {
                PostMarkHelper.ApiUrl = oldUrl;
                listener.Stop();
            }
        }
    }
}
