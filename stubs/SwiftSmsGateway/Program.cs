// Stands in for the SwiftSMS gateway's SOAP service (an outside SMS server): answers the Send operation that
// Veldenia.Communications.SwiftSMSSoapClient calls, over plain HTTP on loopback. It queues each message it is sent,
// refuses an empty account key or number, and answers the message's id. Run: mono SwiftSmsGateway.exe (port: setting "Port").
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SwiftSmsGateway
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://swiftsms.example/sendsms";

        /// <summary>The queued messages: account key, number, text.</summary>
        public static readonly List<(string AccountKey, string Number, string Text)> Queue = new List<(string, string, string)>();

        public static void Main()
        {
            var port = int.Parse(ConfigurationManager.AppSettings["Port"]);
            Start(port);
            Console.WriteLine($"SMS gateway on port {port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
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
                    var send = XDocument.Load(context.Request.InputStream).Descendants(Ns + "Send").First();
                    var answer = Send((string)send.Element(Ns + "accountKey"), (string)send.Element(Ns + "cellNumber"), (string)send.Element(Ns + "messageBody"));
                    var response = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement(Ns + "SendResponse", answer))));
                    var bytes = Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static XElement Send(string accountKey, string number, string text)
        {
            int id;
            var error = string.IsNullOrWhiteSpace(accountKey) ? "Account key is required" : string.IsNullOrWhiteSpace(number) ? "Cell number is required" : null;
            lock (Queue)
            {
                if (error == null)
                {
                    Queue.Add((accountKey, number, text));
                    Console.WriteLine($"queued {Queue.Count} to {number}: {text}");
                }
                id = error == null ? Queue.Count : 0;
            }
            return new XElement(Ns + "SendResult",
                new XElement(Ns + "QueuedSuccessfully", error == null ? "true" : "false"),
                error == null ? null : new XElement(Ns + "ErrorMessage", error),
                new XElement(Ns + "MessageID", id));
        }
    }
}
