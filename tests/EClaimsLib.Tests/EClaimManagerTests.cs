/*
 * Drives EClaimManager end to end for chiro/physio claims, predeterminations and nullify requests,
 * with configuration built in the static constructor. Claim assembles a request in three steps:
 * Fill sets the identity and credential fields, AddLines fills every per-line dictionary for each
 * amount, and one line item is added per amount. The tests then check the parsed response and the
 * request and response XML files saved under the configured folders. They also check restoring a
 * saved response by message id, including a response whose line-item section RepeatSection has
 * doubled on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EClaimsLib;
using EClaimsLib.Model;
using UniversalInfrastructure.ConfigurationModel;
using Xunit;

namespace EClaimsLib.Tests
{
    public class EClaimManagerTests
    {
        /// <summary>
        /// The instance is discarded; the tests read ServerConfiguration.CurrConfig afterwards for
        /// the folders of the saved files.
        /// </summary>
        static EClaimManagerTests() => new ServerConfiguration(typeof(EClaimManagerTests).Assembly);

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own id, used in invoice
        /// numbers and as the prefix of every saved file name.
        /// </summary>
        readonly string _machine = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static void Fill(DispatchData td, string invoiceNo)
        {
            // A new upper-case GUID per request gives every saved request and response file a
            // distinct name.
            td.MESSAGE_IDENTIFIER_ROOT = Guid.NewGuid().ToString().ToUpperInvariant();
            td.EVENT_IDENTIFIER_ROOT = "2.16.840.1.113883.3.40.5.3";
            td.ProviderUserName = "clinic"; td.ProviderPassword = "secret"; td.ProviderLicense = "L123";
            td.PATIENT_NAME_FAMILY = "Doe";
            td.INVOICE_GROUPING_IDENTIFIERS_EXT = invoiceNo;
        }

        // Every per-line dictionary the request reads gets an entry; the amounts are the ones given.
        static void AddLines(DispatchData td, params string[] amounts)
        {
            // Line keys are 1-based strings: amounts "50.00" and "0.00" give lines "1" and "2".
            for (int i = 0; i < amounts.Length; i++)
            {
                var no = (i + 1).ToString();
                // Every Dictionary<string, string> property, found by reflection, gets an empty
                // entry for the line, so any per-line field the request reads has a key; the code
                // and amount set below overwrite two of those entries.
                foreach (var p in td.GetType().GetProperties().Where(p => p.PropertyType == typeof(Dictionary<string, string>)))
                    ((Dictionary<string, string>)p.GetValue(td))[no] = "";
                td.SUBMITTED_PRODUCT_SERVICE_CODE_CD__LineItems[no] = "CODE" + no;
                td.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE__LineItems[no] = amounts[i];
            }
        }

        RequestChiroPhysio Claim(string policy, params string[] amounts)
        {
            var claim = new RequestChiroPhysio();
            Fill(claim.TD, "INV-" + _machine);
            // The cast reaches the claim-only fields: the policy id, the relationship code and the
            // total.
            var data = (RequestData)claim.TD;
            data.POLICY_ID_EXT = policy;
            data.RELATIONSHIP_CODE = "PROV";
            // The total is the sum of the line amounts, for example 50.00 + 0.00 formatted as
            // "50.00".
            data.TOTAL_BILLED_AMOUNT_VALUE = amounts.Sum(a => decimal.Parse(a)).ToString("0.00");
            AddLines(data, amounts);
            // Each line item is built from the same data object and a line number matching the
            // keys AddLines wrote.
            for (int i = 1; i <= amounts.Length; i++) claim.AddLineItem(new InvoiceRequestChiroPhysioLineItem(i.ToString(), data));
            return claim;
        }

        [Fact]
        public void SendClaim_AdjudicatesEachLine_SavesRequestAndResponse()
        {
            var manager = new EClaimManager(_machine);
            var claim = Claim("POL1", "50.00", "0.00");

            var result = manager.SendChiroPhysioRequest(claim);

            Assert.Empty(result.ErrorsOrWarnings);
            var rd = (ResponseData)result.RD;
            Assert.Equal("AA", rd.ACKNOWLEDGMENT_CODE_VALUE);
            Assert.Equal(claim.TD.MESSAGE_IDENTIFIER_ROOT, rd.ACKNOWLEDGED_MESSAGE_ID_ROOT);
            Assert.Equal("Doe", rd.PATIENT.PATIENT_NAME_FAMILY);
            Assert.Equal("50.00", rd.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE);
            Assert.Equal("AS", rd.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_RESULT_CODE_CD);
            // There is one result per submitted line, in order: AA for the 50.00 line and AR for
            // the 0.00 line.
            Assert.Equal(new[] { "AA", "AR" }, result.LineItems.Values.Select(l => l.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD));
            Assert.Equal("CODE1", result.LineItems["1"].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_PRODUCT_SERVICE_CODE_CD);

            // Saved files are named "<machine> <message id>.xml": the request under its own id and
            // the response under the response's id.
            var requestXml = File.ReadAllText(Path.Combine(ServerConfiguration.CurrConfig.ChiroPhysioRequestPath, _machine + " " + claim.TD.MESSAGE_IDENTIFIER_ROOT + ".xml"));
            Assert.Contains("SUBMITTED_INVOICE_LINE_AMOUNT_VALUE=\"50.00\"", requestXml);
            Assert.True(File.Exists(Path.Combine(ServerConfiguration.CurrConfig.ChiroPhysioReponsePath, _machine + " " + rd.MESSAGE_IDENTIFIER_ROOT + ".xml")));
        }

        [Fact]
        public void SendClaim_ReferrerAddress_SentUnderTheApiFieldNames()
        {
            var claim = Claim("POL1", "50.00");
            claim.TD.PROVIDER_NAME_FAMILY__Referrer = "Smith";
            claim.TD.PROVIDER_ADDRESS_STREET__Referrer = "1 Referrer Rd";

            var result = new EClaimManager(_machine).SendChiroPhysioRequest(claim);

            Assert.Empty(result.ErrorsOrWarnings);
            var requestXml = File.ReadAllText(Path.Combine(ServerConfiguration.CurrConfig.ChiroPhysioRequestPath, _machine + " " + claim.TD.MESSAGE_IDENTIFIER_ROOT + ".xml"));
            // Single requires exactly one PROVIDER_ADDRESS carrying the referrer's street; its
            // country comes out as CA although the test never sets one.
            var address = XElement.Parse(requestXml).Descendants("PROVIDER_ADDRESS").Single(a => (string)a.Attribute("PROVIDER_ADDRESS_STREET") == "1 Referrer Rd");
            Assert.Equal("CA", (string)address.Attribute("PROVIDER_ADDRESS_COUNTRY_CD"));
            // The __Referrer suffix only distinguishes the model's properties and must not appear
            // in the request XML.
            Assert.DoesNotContain("__Referrer", requestXml);
        }

        // A response may repeat the section that holds the line items; every line of each is kept.
        [Fact]
        public void RestoreResponse_RepeatedLineItemSections_KeepsEveryLine()
        {
            var manager = new EClaimManager(_machine);
            var claim = Claim("POL1", "50.00", "20.00");
            var claimResult = manager.SendChiroPhysioRequest(claim);
            var predetermination = new PredeterminationRequestChiroPhysio();
            Fill(predetermination.TD, "PRED-" + _machine);
            var data = (PredeterminationRequestData)predetermination.TD;
            data.POLICY_ID_EXT = "POL1";
            AddLines(data, "40.00", "25.50");
            predetermination.AddLineItem(new PredeterminationRequestChiroPhysioLineItem("1", data));
            predetermination.AddLineItem(new PredeterminationRequestChiroPhysioLineItem("2", data));
            var predeterminationResult = manager.SendPredeterminationChiroPhysioRequest(predetermination);

            // Doubling the first section in each saved response means a restore has to read every
            // copy, not only the first.
            RepeatSection(ServerConfiguration.CurrConfig.ChiroPhysioReponsePath, claimResult.RD.MESSAGE_IDENTIFIER_ROOT, "ADJUDICATED_INVOICE");
            RepeatSection(ServerConfiguration.CurrConfig.PredeterminationChiroPhysioReponsePath, predeterminationResult.RD.MESSAGE_IDENTIFIER_ROOT, "PAYMENT_REASON");
            var restoredClaim = manager.RestoreChiroPhysioResponse(claim.TD.MESSAGE_IDENTIFIER_ROOT, DateTime.Now);
            var restoredPredetermination = manager.RestorePredeterminationChiroPhysioResponse(predetermination.TD.MESSAGE_IDENTIFIER_ROOT, DateTime.Now);

            Assert.Null(restoredClaim.LastException);
            // Two lines were sent and the section was doubled, so 2 × 2 = 4 line items after the
            // restore.
            Assert.Equal(4, restoredClaim.LineItems.Count);
            Assert.Null(restoredPredetermination.LastException);
            Assert.Equal(4, restoredPredetermination.LineItems.Count);
        }

        /// <summary>
        /// Rewrites the saved response file with a deep copy of the first matching section placed
        /// right after it; First throws if the section is absent.
        /// </summary>
        void RepeatSection(string folder, string responseId, string section)
        {
            var file = Path.Combine(folder, _machine + " " + responseId + ".xml");
            var response = XElement.Parse(File.ReadAllText(file));
            var first = response.Descendants(section).First();
            first.AddAfterSelf(new XElement(first));
            File.WriteAllText(file, response.ToString());
        }

        [Fact]
        public void SendClaim_MissingRequiredValue_ParsesErrorsFromResponse()
        {
            // A null policy id is not stopped before sending: the response comes back AE with one
            // error pointing at POLICY/POLICY_ID_EXT and no line items.
            var result = new EClaimManager(_machine).SendChiroPhysioRequest(Claim(null, "50.00"));

            Assert.Equal("AE", result.RD.ACKNOWLEDGMENT_CODE_VALUE);
            var error = Assert.Single(result.RD.ERRORS_OR_WARNINGS);
            Assert.Equal("E", error.MESSAGE_TYPE);
            Assert.Equal("POLICY/POLICY_ID_EXT", error.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT);
            Assert.Contains("POLICY_ID_EXT", error.MESSAGE_DESCRIPTION.MESSAGE_DESCRIPTION_CONTENT);
            Assert.Empty(result.LineItems);
        }

        [Fact]
        public void SendClaim_SdkRejectsRequest_ReturnsErrorAndSavesNothing()
        {
            var claim = Claim("POL1", "50.00");
            // An empty password is rejected before anything is sent. The error therefore lands in
            // ErrorsOrWarnings, the message id is still returned and no request file is written.
            claim.TD.ProviderPassword = "";

            var result = new EClaimManager(_machine).SendChiroPhysioRequest(claim);

            var error = Assert.Single(result.ErrorsOrWarnings);
            Assert.Equal("E", error.MESSAGE_TYPE);
            Assert.Contains("Credentials must be set", error.MESSAGE_DESCRIPTION_CONTENT);
            Assert.Equal(claim.TD.MESSAGE_IDENTIFIER_ROOT, result.MessageIdentifier);
            Assert.False(File.Exists(Path.Combine(ServerConfiguration.CurrConfig.ChiroPhysioRequestPath, _machine + " " + claim.TD.MESSAGE_IDENTIFIER_ROOT + ".xml")));
        }

        [Fact]
        public void SendNullify_ReversesTheInvoice()
        {
            var request = new NullifyRequestChiroPhysio();
            Fill(request.TD, "INV-" + _machine);
            request.TD.TOTAL_BILLED_AMOUNT_VALUE = "50.00";

            var result = new EClaimManager(_machine).SendNullifyChiroPhysioRequest(request);

            Assert.Empty(result.ErrorsOrWarnings);
            var rd = (NullifyResponseData)result.RD;
            Assert.Equal("AA", rd.ACKNOWLEDGMENT_CODE_VALUE);
            Assert.Equal("INV-" + _machine, rd.INVOICE_GROUPING_IDENTIFIERS_EXT);
            // Nullifying the 50.00 invoice reports the earlier paid amount as -50.00.
            Assert.Equal("-50.00", rd.PREVIOUS_ADJUDICATION_RESULTS.ADJUDICATED_INVOICE_ELEMENT_GROUP.PAID_AMOUNT_VALUE);
        }

        [Fact]
        public void SendPredetermination_AdjudicatesEachLine()
        {
            var request = new PredeterminationRequestChiroPhysio();
            Fill(request.TD, "PRED-" + _machine);
            var data = (PredeterminationRequestData)request.TD;
            data.POLICY_ID_EXT = "POL1";
            AddLines(data, "40.00", "25.50");
            request.AddLineItem(new PredeterminationRequestChiroPhysioLineItem("1", data));
            request.AddLineItem(new PredeterminationRequestChiroPhysioLineItem("2", data));

            var result = new EClaimManager(_machine).SendPredeterminationChiroPhysioRequest(request);

            Assert.Empty(result.ErrorsOrWarnings);
            var rd = (PredeterminationResponseData)result.RD;
            Assert.Equal("AA", rd.ACKNOWLEDGMENT_CODE_VALUE);
            // 40.00 + 25.50 = 65.50, expected both as the total intent payment and as the paid
            // amount.
            Assert.Equal("65.50", rd.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE);
            Assert.Equal("65.50", rd.PAYMENT_REASON.PAID_AMOUNT_VALUE);
            Assert.Equal(2, result.LineItems.Count);
        }

        [Fact]
        public void RestoreClaimResponse_FindsSavedResponseByMessageId()
        {
            var manager = new EClaimManager(_machine);
            var claim = Claim("POL1", "80.00");
            manager.SendChiroPhysioRequest(claim);

            var restored = manager.RestoreChiroPhysioResponse(claim.TD.MESSAGE_IDENTIFIER_ROOT, DateTime.Now);
            // An unknown id with no date does not throw; the failure is reported through
            // LastException instead.
            var missing = manager.RestoreChiroPhysioResponse("NO-SUCH-ID", null);

            Assert.Null(restored.LastException);
            Assert.Equal("AA", restored.RD.ACKNOWLEDGMENT_CODE_VALUE);
            Assert.Equal("80.00", ((ResponseData)restored.RD).TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE);
            Assert.NotNull(missing.LastException);
        }

        [Fact]
        public void ErrorCodeTable_KnowsSdkCodesOnly()
        {
            Assert.Equal("Credentials must be set before calling this function.", EClaimApiErrorsCodes.GetDescription(EClaimApiErrorsCodes.CREDENTIALS));
            // EClaimClientIsOk is a member of the table but not a known code, and an unlisted code
            // such as -1 makes GetDescription throw KeyNotFoundException.
            Assert.False(EClaimApiErrorsCodes.IsKnownCode(EClaimApiErrorsCodes.EClaimClientIsOk));
            Assert.Throws<KeyNotFoundException>(() => EClaimApiErrorsCodes.GetDescription(-1));
        }
    }
}
