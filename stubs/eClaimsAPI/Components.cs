// Stand-in for the eClaims SDK (eClaimsAPI) components: logger, HL7 messaging, transmitter and queuing.
// The transmitter stands in for the eClaims server too: it adjudicates the request it is given.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace eClaimsAPI
{
    public interface ILogging
    {
        long init(ref Api api, string strConfigFile);
        long logDebug(string s);
        long logError(string s);
    }

    public interface IMessaging
    {
        long init(ref Api api, string strConfigFile, string territory, string domain);
        bool knowsInteraction(string interactionId);
        string toXml(Section message);
        Section fromXml(string xml);
    }

    public interface ITransmitter
    {
        long init(ref Api api, string strConfigFile, string territory, string domain);
        string transmit(string server, string userName, string password, string license, string xmlRequest);
    }

    public interface IQueuing
    {
        long init(ref Api api, string strConfigFile);
    }

    public class Logger : ILogging
    {
        public long init(ref Api api, string strConfigFile) => 0;
        public long logDebug(string s) { System.Diagnostics.Trace.WriteLine(s, "eClaimsAPI"); return 0; }
        public long logError(string s) { System.Diagnostics.Trace.TraceError(s); return 0; }
    }

    public class Queuing : IQueuing
    {
        public long init(ref Api api, string strConfigFile) => 0;
    }

    /// <summary>Writes a message as XML: a section is an element, its values are attributes.</summary>
    public class MessagingHL7 : IMessaging
    {
        public const string Claim = "FICR_IN600104CA", Predetermination = "FICR_IN100204CA", Nullify = "FICR_IN620104CA";

        public long init(ref Api api, string strConfigFile, string territory, string domain) => 0;

        public bool knowsInteraction(string interactionId) => new[] { Claim, Predetermination, Nullify }.Contains(interactionId);

        public string toXml(Section message) => ToElement(message).ToString();

        static XElement ToElement(Section s) => new XElement(s.Name,
            s.Values.Where(v => v.Value != null).Select(v => new XAttribute(v.Key, v.Value)),
            s.Children.Select(ToElement));

        public Section fromXml(string xml) => FromElement(XElement.Parse(xml), null);

        static Section FromElement(XElement e, Section parent)
        {
            var s = parent == null ? new Section { Name = e.Name.LocalName } : parent.Add(e.Name.LocalName);
            foreach (var a in e.Attributes()) s.Values[a.Name.LocalName] = a.Value;
            foreach (var c in e.Elements()) FromElement(c, s);
            return s;
        }
    }

    /// <summary>
    /// Stands in for the eClaims server: rejects a request that lacks a required value with an error per
    /// missing value, else adjudicates every line (paid in full when its amount is a positive number).
    /// </summary>
    public class Transmitter : ITransmitter
    {
        const string Line = "INVOICE_LINE";

        /// <summary>A submitted line is the section that holds the line identifier.</summary>
        static Section[] Holders(Section req, string section) =>
            section == null ? new[] { req } : section == Line ? Lines(req) : req.All(section).ToArray();

        static Section[] Lines(Section req) => req.Descendants().Where(s => s["SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT"] != null).ToArray();

        static readonly string[][] Required =
        {
            new[] { null, "MESSAGE_IDENTIFIER_ROOT" }, new[] { null, "EVENT_IDENTIFIER_ROOT" },
            new[] { "PATIENT", "PATIENT_NAME_FAMILY" }, new[] { "POLICY", "POLICY_ID_EXT" },
            new[] { "INVOICE_ELEMENT_GROUP", "INVOICE_GROUPING_IDENTIFIERS_EXT" },
            new[] { Line, "SUBMITTED_INVOICE_LINE_AMOUNT_VALUE" },
        };

        public long init(ref Api api, string strConfigFile, string territory, string domain) => 0;

        public string transmit(string server, string userName, string password, string license, string xmlRequest)
        {
            var messaging = new MessagingHL7();
            var req = messaging.fromXml(xmlRequest);
            var res = new Section { Name = req.Name };
            var now = DateTime.Now;
            foreach (var n in new[] { "INTERACTION_TYPE_ROOT", "INTERACTION_TYPE_EXT", "PROCESSING_CODE_VALUE", "EVENT_IDENTIFIER_ROOT", "EVENT_IDENTIFIER_EXT", "EVENT_TYPE_CD", "EVENT_TYPE_CD_SYS" })
                res.Values[n] = req[n];
            res.Values["MESSAGE_IDENTIFIER_ROOT"] = Guid.NewGuid().ToString().ToUpperInvariant();
            res.Values["MESSAGE_TIMESTAMP_VALUE"] = now.ToString("yyyyMMddHHmmss");
            res.Values["RECEIVER_NETWORK_ADDRESS_VALUE"] = req["SENDING_NETWORK_ADDRESS_VALUE"];
            res.Values["RECEIVER_APPLICATION_IDENTIFIER_ROOT"] = req["SENDING_APPLICATION_IDENTIFIER_ROOT"];
            res.Values["SENDING_APPLICATION_IDENTIFIER_ROOT"] = req["RECEIVER_APPLICATION_IDENTIFIER_ROOT"];
            res.Values["SENDING_APPLICATION_IDENTIFIER_EXT"] = server;
            res.Values["ACKNOWLEDGED_MESSAGE_ID_ROOT"] = req["MESSAGE_IDENTIFIER_ROOT"];

            var errors = Required.SelectMany(r => Holders(req, r[0]), (r, s) => new { r, s })
                .Where(x => string.IsNullOrEmpty(x.s[x.r[1]])).Select(x => (x.r[0] ?? "") + "/" + x.r[1]).ToList();
            if (string.IsNullOrEmpty(license)) errors.Add("/credentials/license");
            foreach (var location in errors)
            {
                var e = res.Add("ERRORS_OR_WARNINGS");
                e.Values["MESSAGE_TYPE"] = "E";
                e.Values["RESPONSE_CODE_CD"] = "MISSING";
                e.Add("MESSAGE_DESCRIPTION").Values["MESSAGE_DESCRIPTION_CONTENT"] = "Required value missing: " + location;
                e.Add("REFERENCED_MESSAGE_LOCATIONS").Values["REFERENCED_MESSAGE_LOCATIONS_CONTENT"] = location;
            }
            var ack = errors.Count == 0 ? "AA" : "AE";
            res.Values["ACKNOWLEDGMENT_CODE_VALUE"] = ack;
            var ackSection = res.Add("acknowledgement");
            ackSection.Values["typeCode"] = ack;
            ackSection.Add("targetMessage").Add("id").Values["root"] = req["MESSAGE_IDENTIFIER_ROOT"];

            foreach (var p in req.All("PATIENT").Take(1))
            {
                var patient = res.Add("PATIENT");
                foreach (var n in new[] { "PATIENT_NAME_FAMILY", "PATIENT_NAME_PREFIX", "PATIENT_GENDER_CD", "PATIENT_BIRTH_DATE_VALUE" }) patient.Values[n] = p[n];
                foreach (var g in p.All("PATIENT_NAME_GIVEN")) patient.Add("PATIENT_NAME_GIVEN").Values["PATIENT_NAME_GIVEN_VALUE"] = g["PATIENT_NAME_GIVEN_VALUE"];
            }
            if (errors.Count == 0)
            {
                if (req.Name == MessagingHL7.Nullify) Nullify(req, res, now);
                else Adjudicate(req, res, now, req.Name == MessagingHL7.Predetermination);
            }
            return messaging.toXml(res);
        }

        static string Amount(decimal d) => d.ToString("0.00", CultureInfo.InvariantCulture);

        static void Nullify(Section req, Section res, DateTime now)
        {
            foreach (var n in new[] { "INVOICE_GROUPING_IDENTIFIERS_ROOT", "INVOICE_GROUPING_IDENTIFIERS_EXT", "INVOICE_TYPE_CD", "INVOICE_TYPE_CD_SYS", "INVOICE_SUBTOTAL_VALUE" })
                res.Values[n] = req[n];
            var group = res.Add("PREVIOUS_ADJUDICATION_RESULTS").Add("ADJUDICATED_INVOICE_ELEMENT_GROUP");
            group.Values["ADJUDICATED_RESULTS_IDENTIFIER_ROOT"] = req["INVOICE_GROUPING_IDENTIFIERS_ROOT"];
            group.Values["ADJUDICATED_RESULTS_IDENTIFIER_EXT"] = req["INVOICE_GROUPING_IDENTIFIERS_EXT"];
            group.Values["INVOICE_TYPE_CD"] = req["INVOICE_TYPE_CD"];
            group.Values["STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE"] = "nullified";
            decimal.TryParse(req["INVOICE_SUBTOTAL_VALUE"], NumberStyles.Number, CultureInfo.InvariantCulture, out var subtotal);
            group.Values["PAID_AMOUNT_VALUE"] = Amount(-subtotal);
            group.Add("PAYMENT_INTENT_REASON").Add("PAYMENT_INTENT_DATE_TIME").Values["PAYMENT_INTENT_DATE_TIME_VALUE"] = now.ToString("yyyyMMdd");
        }

        static void Adjudicate(Section req, Section res, DateTime now, bool predetermination)
        {
            var group = req.All("INVOICE_ELEMENT_GROUP").First();
            var lines = Lines(req);
            res.Add("PAYMENT_INTENT_DATE_TIME").Values["PAYMENT_INTENT_DATE_TIME_VALUE"] = now.ToString("yyyyMMdd");
            var total = res.Add("TOTAL_INTENT_PAYMENT_AMOUNT");
            var reason = res.Add("PAYMENT_REASON");
            var invoice = predetermination ? reason : reason.Add("ADJUDICATED_INVOICE");
            invoice.Values["ADJUDICATED_RESULTS_IDENTIFIER_ROOT"] = group["INVOICE_GROUPING_IDENTIFIERS_ROOT"];
            invoice.Values["ADJUDICATED_RESULTS_IDENTIFIER_EXT"] = group["INVOICE_GROUPING_IDENTIFIERS_EXT"];
            invoice.Values["INVOICE_TYPE_CD"] = group["INVOICE_TYPE_CD"];
            invoice.Values["STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE"] = predetermination ? "pending" : "active";
            decimal paid = 0;
            int paidLines = 0;
            foreach (var line in lines)
            {
                var ok = decimal.TryParse(line["SUBMITTED_INVOICE_LINE_AMOUNT_VALUE"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) && amount > 0;
                var item = invoice.Add("COMPONENT_INVOICE_ELEMENT").Add("ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM");
                item.Values["ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_ROOT"] = line["SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT"];
                item.Values["ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT"] = line["SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT"];
                item.Values["ADJUDICATED_PRODUCT_SERVICE_CODE_CD"] = line["SUBMITTED_PRODUCT_SERVICE_CODE_CD"];
                item.Values["ADJUDICATED_UNIT_QUANTITY_VALUE"] = line["SUBMITTED_UNIT_QUANTITY_VALUE"];
                item.Values["ADJUDICATED_UNIT_PRICE_AMOUNT"] = line["SUBMITTED_UNIT_AMOUNT_PRICE_AMOUNT"];
                item.Values["ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE"] = Amount(ok ? amount : 0);
                item.Values["ADJUDICATION_RESULT_CODE_CD"] = ok ? "AA" : "AR";
                var reference = item.Add("SUBMITTED_INVOICE_ELEMENT_REFERENCE");
                foreach (var n in new[] { "SUBMITTED_INVOICE_LINE_IDENTIFIER_ROOT", "SUBMITTED_INVOICE_LINE_IDENTIFIER_EXT", "SUBMITTED_PRODUCT_SERVICE_CODE_CD" })
                    reference.Values[n] = line[n];
                if (ok) { paid += amount; paidLines++; }
            }
            invoice.Values["PAID_AMOUNT_VALUE"] = Amount(paid);
            invoice.Values["ADJUDICATION_RESULT_CODE_CD"] = paidLines == lines.Length && paidLines > 0 ? "AA" : paidLines > 0 ? "AS" : "AR";
            total.Values["TOTAL_INTENT_PAYMENT_AMOUNT_VALUE"] = Amount(paid);
        }
    }
}
