/*
 * Runs a minimal SMTP server for tests: the constructor starts a loopback listener and a
 * background loop that serves one connection at a time, and Serve answers commands until QUIT or
 * end of stream. Recipients from RCPT lines gather until DATA. The lines up to "." are then stored
 * with them as one entry in Messages, and a new recipient list starts. Dispose stops the listener,
 * which makes the pending accept throw and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace BackupInfrastructure.Tests
{
    /// <summary>A minimal SMTP server on loopback that keeps what each session delivered.</summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener;
        public int Port { get; }
        /// <summary>
        /// Written from the accept loop's task under a lock on the list itself.
        /// </summary>
        public List<(List<string> Recipients, string Data)> Messages { get; } = new List<(List<string>, string)>();

        public SmtpSink(int port)
        {
            Port = port;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            // Started without being awaited; every connection is served in turn on this one task.
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                using (client)
                {
                    // The 5-second timeouts keep a silent client from holding the loop; the read
                    // or write then throws and is swallowed below.
                    client.ReceiveTimeout = client.SendTimeout = 5000;
                    try { Serve(client.GetStream()); } catch { }
                }
            }
        }

        private void Serve(Stream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            var recipients = new List<string>();
            writer.WriteLine("220 localhost ready");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Commands are matched by their first four characters in upper case, so "rcpt
                // to:<x>" and "RCPT TO:<x>" both reach the RCPT case.
                var cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                switch (cmd)
                {
                    case "EHLO":
                        writer.WriteLine("250-localhost");
                        writer.WriteLine("250 8BITMIME");
                        break;
                    case "RCPT":
                        recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
                        writer.WriteLine("250 OK");
                        break;
                    case "DATA":
                        writer.WriteLine("354 go on");
                        var data = new StringBuilder();
                        // The lone "." line ends the data and is not stored; each stored line gets
                        // AppendLine's newline.
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.AppendLine(line);
                        lock (Messages) Messages.Add((recipients, data.ToString()));
                        recipients = new List<string>();
                        writer.WriteLine("250 queued");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 bye");
                        return;
                    default:
                        // MAIL, RSET and any other command just get a 250 reply.
                        writer.WriteLine("250 OK");
                        break;
                }
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
