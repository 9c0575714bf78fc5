/*
 * Creates a second AppDomain and installs an echo recipient in it through DoCallBack. A
 * CrossDomainTransport carrying a property dictionary is then run in that domain, and the reply it
 * sends back is recorded by a collector in the test's domain. DomainProxy.DomainRecipient is
 * static within each domain, so the test saves it, replaces it, and restores it afterwards. Two
 * further tests cover DomainProxy's helpers, which turn an object's public properties into a
 * string dictionary and compare two such dictionaries on named keys.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CrossDomainCommunication;
using Xunit;

namespace CrossDomainCommunication.Tests
{
    public class TransportTests
    {
        /// <summary>Answers each request once, into the domain it came from, as "reply" with the same id.</summary>
        public class EchoRecipient : MarshalByRefObject, IDomainRecipient
        {
            /// <summary>
            /// Copies the request, adds the request name and this domain's friendly name, and runs
            /// a new "reply" transport inside the sender's domain under the same id, so the reply
            /// can be matched to its request.
            /// </summary>
            public void GetValueFromDomain(AppDomain domain, string valueName, object value, uint transportId)
            {
                var properties = (Dictionary<string, string>)value;
                var answer = new Dictionary<string, string>(properties) { { "Request", valueName }, { "Domain", AppDomain.CurrentDomain.FriendlyName } };
                domain.DoCallBack(new CrossDomainTransport("reply", answer, transportId).SendValue);
            }
        }

        private class Collector : IDomainRecipient
        {
            /// <summary>
            /// The event lets the test wait a bounded time for the reply instead of assuming it has
            /// already arrived.
            /// </summary>
            public readonly ManualResetEvent Received = new ManualResetEvent(false);
            public string Name;
            public object Value;
            public uint Id;
            public AppDomain From;

            public void GetValueFromDomain(AppDomain domain, string valueName, object value, uint transportId)
            {
                Name = valueName; Value = value; Id = transportId; From = domain;
                Received.Set();
            }
        }

        /// <summary>
        /// This is a static method so that DoCallBack can run it in the editor domain, where it
        /// sets that domain's own recipient.
        /// </summary>
        private static void InstallEcho() => DomainProxy.DomainRecipient = new EchoRecipient();

        [Fact]
        public void RequestReachesTheOtherDomainAndTheReplyComesBackWithItsId()
        {
            // Using the current base directory lets the new domain load this test assembly and the
            // library.
            var editor = AppDomain.CreateDomain("Editor", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            var collector = new Collector();
            var saved = DomainProxy.DomainRecipient;
            DomainProxy.DomainRecipient = collector;
            try
            {
                editor.DoCallBack(InstallEcho);
                var request = new Dictionary<string, string> { { "ServerName", "srv" }, { "DatabaseName", "db" } };

                // Run in the editor domain, the transport hands the request and id 7 to the echo
                // recipient there, whose reply comes back to the collector here.
                editor.DoCallBack(new CrossDomainTransport("RegisterEventDomain", request, 7).SendValue);

                Assert.True(collector.Received.WaitOne(5000));
                Assert.Equal("reply", collector.Name);
                Assert.Equal(7u, collector.Id);
                var reply = (Dictionary<string, string>)collector.Value;
                Assert.Equal("RegisterEventDomain", reply["Request"]);
                Assert.Equal("Editor", reply["Domain"]);
                Assert.Equal("db", reply["DatabaseName"]);
                Assert.Equal("Editor", collector.From.FriendlyName);
            }
            finally
            {
                // Restoring and unloading in finally leaves no recipient or domain behind when an
                // assertion fails.
                DomainProxy.DomainRecipient = saved;
                AppDomain.Unload(editor);
            }
        }

        private class Document
        {
            public string TxDocName { get; set; }
            public int TxDocId { get; set; }
            public DateTime TxDocCreated { get; set; }
            public string Memo { get; set; }
        }

        [Fact]
        public void PropertiesDictionaryHoldsEveryPublicPropertyAsItsString()
        {
            var created = new DateTime(2020, 5, 17);
            // Memo is left unset, so its key is present with a null value.
            var dictionary = DomainProxy.ObjectToPropertiesDictionary(new Document { TxDocName = "Letter", TxDocId = 12, TxDocCreated = created });

            Assert.Equal("Letter", dictionary["TxDocName"]);
            Assert.Equal("12", dictionary["TxDocId"]);
            // The date is parsed back rather than compared as text, so the check does not depend
            // on the string format.
            Assert.Equal(created, DateTime.Parse(dictionary["TxDocCreated"]));
            Assert.Null(dictionary["Memo"]);
        }

        [Fact]
        public void ComparisonChecksOnlyTheNamedFieldsThatBothHold()
        {
            var request = new Dictionary<string, string> { { "TxDocId", "12" }, { "UserName", "ann" }, { "TxDocName", "Letter" } };
            var document = new Dictionary<string, string> { { "TxDocId", "12" }, { "TxDocName", "Other" } };

            // Only TxDocId is held by both dictionaries, and it matches. UserName is missing from
            // the document and is skipped, so the result is true.
            Assert.True(DomainProxy.ComparePropertyDictionaries(request, document, new[] { "TxDocId", "UserName" }));
            // Adding TxDocName, which both hold with different values, makes the result false.
            Assert.False(DomainProxy.ComparePropertyDictionaries(request, document, new[] { "TxDocId", "UserName", "TxDocName" }));
        }
    }
}
