/*
 * Handles the reply to a request that voids a chiro/physio invoice, and holds helpers for parsing
 * reply timestamps, collecting required-action notes from adjudicated line items and flattening
 * exception messages. ParseNullifyChiroPhysioResponse finds the invoice named by the request's
 * grouping identifier. Only on an accepted void does it log the void, stamp reply dates, clear the
 * approved amount and unwind every payment tied to the invoice, committing all of it with one
 * SaveChanges. GetClaimItemNotes and GetPredItemNotes walk the same adjudication tree in the same
 * order and both rely on GetNotes to split and de-duplicate identifiers.
 */
using EClaimsLib;
using EClaimsLib.Model;
using UniversalInfrastructure.Communication.EClaimsProcess;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Globalization;
using System.Linq;
using Veldenia.Models;

namespace EClaimsProcess.Requests
{
    internal partial class ChiroPhysioClaimRequest
    {
        public static readonly Logger Log = LogManager.GetLogger("EClaims");

        /// <summary>
        /// Some keys are response codes and others are status texts that map to themselves, so a
        /// lookup works by code or by status name; any other key makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> ResponseStatuses = new Dictionary<string, string>()
        {
            { "AS", "Approved" },
            { "AA", "Partially Approved" },
            { "AR", "Not Approved" },
            { "Successfully Delivered", "Successfully Delivered" },
            { "Void", "Void" },
            { "Submission Failed", "Submission Failed" }
        };
        public static readonly string[] ServiceRenderedLocations = new[] { "virtual", "patient" };

        /// <summary>
        /// parse response on Nullify invoice
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="requestData">The request data.</param>
        /// <exception cref="Exception">ParseNullifyChiroPhysioResponse: response.RD as NullifyResponseData == null!</exception>
        private void ParseNullifyChiroPhysioResponse(NullifyResultChiroPhysio response, NullifyRequestData requestData)
        {
            // The pattern match both checks the type and binds responseData; a null RD also fails
            // the check and throws here, before the database is opened.
            if (!(response.RD is NullifyResponseData responseData))
                throw new Exception("ParseNullifyChiroPhysioResponse: response.RD as NullifyResponseData == null!");
            using (var db = new UniversalCPR(connectionString))
            {
                // The invoice key travels as text in the grouping identifier; double.Parse uses
                // the current culture and throws FormatException on non-numeric text, so a bad
                // identifier aborts before anything changes.
                var invoice = db.InvoceGeneralInfoes.Find(double.Parse(requestData.INVOICE_GROUPING_IDENTIFIERS_EXT));
                if (invoice == null)
                    throw new Exception("ParseNullifyChiroPhysioResponse: not InvoceGeneralInfo for " + requestData.INVOICE_GROUPING_IDENTIFIERS_EXT);
                // Only an "AA" acknowledgment with empty CAUSED and ERRORS_OR_WARNINGS lists
                // counts as a completed void; any other reply leaves the invoice untouched but is
                // still marked parsed below.
                if (responseData.ACKNOWLEDGMENT_CODE_VALUE == "AA" && (responseData.CAUSED.Count == 0) &&
                    (responseData.ERRORS_OR_WARNINGS.Count == 0))
                {
                    // The request's event and message identifiers are stored so this log row can
                    // be matched to the request that caused the void.
                    var log = new EClaimsLog
                    {
                        Name = "Void",
                        What = "Void successful",
                        DocumentType = "Invoice",
                        InvoiceId = invoice.InvoiceID,
                        EventId = requestData.EVENT_IDENTIFIER_EXT,
                        MessageId = requestData.MESSAGE_IDENTIFIER_ROOT,
                        When = DateTime.Now,
                        Who = userName,
                        Status = ResponseStatuses["Void"]
                    };
                    db.EClaimsLogs.Add(log);
                    // The invoice gets a date-only reply date while the e-claims record below gets
                    // the full timestamp; both fall back to the current time when the timestamp is
                    // short, null or malformed.
                    invoice.InvoiceReplyDate = DateFromStringShort(responseData.MESSAGE_TIMESTAMP_VALUE);
                    // EHCInvoice and its EClaimsEHCInvoice must both be non-null here, or this
                    // throws before anything is saved.
                    invoice.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus = ResponseStatuses["Void"];
                    invoice.ApprovedAmt = null;
                    invoice.EHCInvoice.EClaimsEHCInvoice.InvoiceReplyDate = DateFromStringLong(responseData.MESSAGE_TIMESTAMP_VALUE);
                    // This query is deferred: it runs when the foreach enumerates it, and
                    // RemoveRange below enumerates it again to remove the same relations.
                    var paidInvoice = db.PaidInvoiceRelations.Where(item => item.InvoiceID == invoice.InvoiceID);
                    var deleted = new List<PaymentInfo>();
                    var edited = new List<PaymentInfo>();
                    // ToList loads the distribution rows now, before the relations and payments
                    // are changed.
                    var distributePayment = db.InvoiceItemDistributePayments
                        .Where(item => item.InvoiceID == invoice.InvoiceID)
                        .ToList();
                    foreach (var relation in paidInvoice)
                    {
                        // Takes this invoice's share out of the payment total; a payment of 150
                        // split as 100 here and 50 on another invoice drops to 50 and is kept as
                        // edited.
                        relation.PaymentInfo.PmtAmount = relation.PaymentInfo.PmtAmount - (relation.PaidAmount);
                        // A payment is deleted only when no other relation links to it and its
                        // amount reaches exactly zero, e.g. 100 paid wholly to this invoice; a
                        // payment of 120 with 100 here keeps 20 and is edited instead.
                        if (!relation.PaymentInfo.PaidInvoiceRelations.Any(item => item != relation) &&
                            relation.PaymentInfo.PmtAmount == 0)
                        {
                            deleted.Add(relation.PaymentInfo);
                        }
                        else
                        {
                            edited.Add(relation.PaymentInfo);
                        }
                    }

                    // Relations are removed only after the loop, so each relation's PaymentInfo
                    // and its other relations are still in place while the loop decides what to
                    // keep.
                    db.PaidInvoiceRelations.RemoveRange(paidInvoice);
                    db.PaymentInfoes.RemoveRange(deleted);
                    db.InvoiceItemDistributePayments.RemoveRange(distributePayment);

                    // Deleted and edited payments get separate log rows, each listing the payment
                    // ids as a comma-separated bracketed list, recorded under PaymentUserName
                    // rather than userName.
                    if (deleted.Any())
                    {
                        var logPayments = new EClaimsLog
                        {
                            Name = "Payment",
                            What = "Payment deleted",
                            DocumentType = "Invoice",
                            InvoiceId = invoice.InvoiceID,
                            When = DateTime.Now,
                            Who = PaymentUserName,
                            ErrorDescription = "PaymentIds: [" + string.Join(", ", deleted.Select(item => item.PaymentID.ToString())) + "]"
                        };
                        db.EClaimsLogs.Add(logPayments);
                    }
                    if (edited.Any())
                    {
                        var logPayments = new EClaimsLog
                        {
                            Name = "Payment",
                            What = "Payment edited",
                            DocumentType = "Invoice",
                            InvoiceId = invoice.InvoiceID,
                            When = DateTime.Now,
                            Who = PaymentUserName,
                            ErrorDescription = "PaymentIds: [" + string.Join(", ", edited.Select(item => item.PaymentID.ToString())) + "]"
                        };
                        db.EClaimsLogs.Add(logPayments);
                    }

                    // One SaveChanges commits the void log, date and status changes, payment edits
                    // and all removals together; it is reached only on the accepted-void path.
                    db.SaveChanges();
                }

                // The flag is set on the in-memory response object for both accepted and
                // non-accepted replies, but not when an exception is thrown above.
                responseData.ISPARSED = true;
            }
        }

        /// <summary>
        /// gets date from string long
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private static DateTime? DateFromStringLong(string date)
        {
            // The fallback is the current local time, so although the return type is nullable this
            // method never returns null.
            var result = DateTime.Now;
            try
            {
                // Only the first 14 characters are parsed, so trailing content such as a time zone
                // offset is ignored; a value shorter than 14 characters returns the fallback.
                if (date.Length < 14) return result;
                return DateTime.TryParseExact(date.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var dateTime)
                    ? dateTime
                    : result;
            }
            catch (Exception)
            {
                // A null input makes date.Length throw, which lands here and yields the current
                // time.
                return result;
            }
        }

        /// <summary>
        ///  gets date from string short
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private static DateTime? DateFromStringShort(string date)
        {
            // The fallback has no time part, matching the date-only values this method returns.
            var result = DateTime.Now.Date;
            try
            {
                // Only the leading eight digits are used, so the same full timestamp passed to
                // DateFromStringLong also works here and loses its time.
                if (date.Length < 8) return result;
                return DateTime.TryParseExact(date.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var dateTime)
                    ? dateTime.Date
                    : result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        /// <summary>
        /// get Notes
        /// </summary>
        /// <param name="text"></param>
        /// <param name="raList"></param>
        /// <returns></returns>
        private static List<string> GetNotes(string text, List<string> raList)
        {
            // Text is split only when it is non-empty and not already present as a whole entry in
            // raList; "^^" is collapsed first so "a^^b^c" gives "a", "b", "c", though "a^^^b"
            // still gives "a", "", "b".
            var result = new List<string>();
            if (!string.IsNullOrEmpty(text) && !raList.Contains(text))
            {
                result.AddRange(text.Replace("^^", "^").Split('^'));
            }
            return result;
        }

        /// <summary>
        /// gets claim item notes
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static string GetClaimItemNotes(ResultChiroPhysioLineItem item)
        {
            // reqActions is both the result and the seen-list passed to GetNotes; because split
            // pieces are stored but the whole text is compared, "X^Y" seen twice is added twice,
            // while a plain "X" is added once.
            var reqActions = new List<string>();
            if (item.ADJUDICATED_INVOICE.REQUIRED_ACTION.Count > 0)
            {
                foreach (var action in item.ADJUDICATED_INVOICE.REQUIRED_ACTION)
                {
                    reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                }
            }
            if (item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
            {
                foreach (var code in item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES)
                {
                    if (code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Count > 0)
                    {
                        foreach (var action in code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION)
                        {
                            reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                        }
                    }
                    // When the reason list is empty, continue skips to the next code; the braced
                    // block after it is an ordinary block, not an else.
                    if (code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Count == 0) continue;
                    {
                        foreach (var action in code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION)
                        {
                            reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                        }
                    }
                }
            }
            // Order of collection is the line's own actions, its codes (information before
            // reason), then each component element's actions and codes in the same pattern.
            foreach (var child in item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT)
            {
                if (child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION.Count > 0)
                {
                    foreach (var action in child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION)
                    {
                        reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                    }
                }
                if (child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
                {
                    foreach (var code in child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES)
                    {
                        if (code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Count > 0)
                        {
                            foreach (var action in code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION)
                            {
                                reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                            }
                        }
                        if (code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Count == 0) continue;
                        {
                            foreach (var action in code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION)
                            {
                                reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                            }
                        }
                    }
                }
            }

            // Identifiers are joined with commas and no spaces; with none collected the result is
            // an empty string.
            if (reqActions.Count != 0)
            {
                return string.Join(",", reqActions);
            }

            return string.Empty;
        }

        /// <summary>
        /// gets predetermination item notes
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static string GetPredItemNotes(PredeterminationResultChiroPhysioLineItem item)
        {
            // Same traversal, order and de-duplication as GetClaimItemNotes, applied to a
            // predetermination line item.
            var reqActions = new List<string>();
            if (item.ADJUDICATED_INVOICE.REQUIRED_ACTION.Count > 0)
            {
                foreach (var action in item.ADJUDICATED_INVOICE.REQUIRED_ACTION)
                {
                    reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                }
            }
            if (item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
            {
                foreach (var code in item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES)
                {
                    if (code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Count > 0)
                    {
                        foreach (var action in code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION)
                        {
                            reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                        }
                    }
                    if (code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Count == 0) continue;
                    {
                        foreach (var action in code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION)
                        {
                            reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                        }
                    }
                }
            }
            foreach (var child in item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT)
            {
                if (child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION.Count > 0)
                {
                    foreach (var action in child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.REQUIRED_ACTION)
                    {
                        reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                    }
                }
                if (child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
                {
                    foreach (var code in child.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES)
                    {
                        if (code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION.Count > 0)
                        {
                            foreach (var action in code.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION)
                            {
                                reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                            }
                        }
                        if (code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION.Count == 0) continue;
                        {
                            foreach (var action in code.ADJUDICATION_RESULT_REASON.REQUIRED_ACTION)
                            {
                                reqActions.AddRange(GetNotes(action.REQUIRED_ACTION_IDENTIFIER.REQUIRED_ACTION_IDENTIFIER_EXT, reqActions));
                            }
                        }
                    }
                }
            }

            // Comma-joined identifiers, or an empty string when nothing was collected.
            return reqActions.Count > 0 ? string.Join(",", reqActions) : string.Empty;
        }

        /// <summary>
        /// in work exception
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static string GetExceptionMessage(Exception ex)
        {
            // Validation exceptions keep their own message and append each property error on a new
            // line, in entity order.
            var result = ex.Message;
            if (ex is DbEntityValidationException)
            {
                var e = ex as DbEntityValidationException;
                if (e.EntityValidationErrors != null)
                {
                    foreach (var eve in e.EntityValidationErrors)
                    {
                        foreach (var ve in eve.ValidationErrors)
                        {
                            result = result + Environment.NewLine + ve.ErrorMessage;
                        }
                    }
                }
            }
            else
            {
                // For other exceptions the result is overwritten by each inner message in turn, so
                // only the innermost message survives: "A" wrapping "B" wrapping "C" yields "C".
                var current = ex.InnerException;
                while (current != null)
                {
                    result = current.Message;
                    current = current.InnerException;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Members take values 0 to 11 in declaration order, so inserting or reordering members changes
    /// the numbers of those after it.
    /// </summary>
    internal enum ResponseType
    {
        DynamicAccept,
        DynamicReject,
        DynamicDetIssue,
        DynamicPended,
        DynamicCodesubst,
        Timeout,
        SoapFaultOnly,
        SoapFaultDetails,
        HttpError,
        WsaError,
        InvalidSchema,
        DelaySequence,
    }
}
