/*
 * Runs the chiropractic and physiotherapy claim operations (submit, void, predetermination and
 * restore-response) for one invoice or predetermination record. Each public static entry point
 * builds a ChiroPhysioClaimRequest, whose constructor loads the claim, insurers, licensing body,
 * provider and facility, and writes an audit EClaimsLog row. The entry point then checks
 * LastException, builds and sends the message through requestManager, and copies the returned
 * errors or warnings into the command. The response is parsed only when no errors came back, and
 * then a post-processing step runs. Failures are logged with the last reached step number, and
 * through SaveToLog also recorded as log rows.
 */
using EClaimsLib;
using EClaimsLib.Model;
using Veldenia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniversalInfrastructure.Communication.EClaimsProcess;
using UniversalInfrastructure.Communication.EClaimsProcess.AbstractLayer;
using NLog;
using UniversalInfrastructure.AbstractLayer;
using System.Data.Entity;

namespace EClaimsProcess.Requests
{
    internal partial class ChiroPhysioClaimRequest
    {
        public const string AutoPaymentMethod = "eClaims EHC auto payment";

        // Auto payment parameters
        public const string eClaimsModuleName = "eClaims";
        public const string PaymentUserName = "System";
        public const string PaymentEventTypeNew = "NEW";
        public const string PaymentEventTypeEdit = "EDIT";
        public const string PaymentEventTypeDeleted = "DELETED";

        /// <summary>
        /// Lookup from a reason name to a fixed code string; no member shown here reads it.
        /// </summary>
        private readonly Dictionary<string, string> _reasonCodes = new Dictionary<string, string>()
        {
            {"Eligible", "7.2.1" },
            {"Deductible", "3.2.3" },
            {"Coinsurance", "3.2.2" },
        };

        /// <summary>
        /// Acknowledgement codes kept as a public list; the entry points below compare the
        /// acknowledgement directly with "AA" rather than with this list.
        /// </summary>
        public List<string> AckList = new List<string>() { "ACK", "ACKFR" };

        private string clientMachineName;
        private string userName;
        private string connectionString;
        private string nullifyReason;

        /// <summary>
        /// Created in the constructor from the client machine name and used by the entry points to
        /// send or restore messages; it is the only sending channel the static methods reach.
        /// </summary>
        private readonly EClaimManager requestManager;

        public const string PolicyHolder = "POLHOLD";

        public InvoceGeneralInfo Invoice { get; private set; }
        public Business_Center Facility { get; private set; }
        public Third_Party Insurance { get; private set; }
        public Third_Party InsuranceSecond { get; private set; }
        public EClaimsLicensingBody LicensingBody { get; private set; }
        public PaperWork Predetermination { get; private set; }
        public List<OCFGoodsAndService> OcfFGoodsAndServices { get; private set; }
        public Exception LastException { get; private set; }
        public eClaimsProviderRegistration Provider { get; private set; }
        public bool IsIndividualProvider { get; private set; }
        public int CANO { get; private set; }

        /// <summary>
        /// Loads everything a claim message needs inside a single database context and never
        /// throws: any failure is stored in LastException and logged with the step value it
        /// reached, so every caller must check LastException before using the loaded properties.
        /// isInvoice picks between an invoice and a predetermination (both looked up by invoiceId).
        /// A non-empty nullifyReason turns the audit entry into a void entry, and otherwise
        /// isRestoreResponse picks between restore and submit wording.
        /// </summary>
        private ChiroPhysioClaimRequest(double invoiceId, string currentMessageId, string clientMachineName,
            string userName, string connectionString, bool isInvoice, bool isRestoreResponse, string nullifyReason = null)
        {
            this.clientMachineName = clientMachineName;
            this.userName = userName;
            this.connectionString = connectionString;
            this.nullifyReason = nullifyReason;

            // Built before the try block, so it exists even when loading fails, though callers
            // only use it after LastException is checked.
            requestManager = new EClaimManager(this.clientMachineName);
            // Updated before each stage so the error log shows how far loading got; for example a
            // non-numeric ProviderLicensingBodyId fails in int.Parse and is logged as step 17.
            int step = 0;
            try
            {
                using (UniversalCPR dbContext = new UniversalCPR(this.connectionString))
                {
                    // The EVENT_REASON constants are pulled into memory first, and the match on
                    // Value is then made against nullifyReason; with no match, eventReason is null
                    // and the void text shows empty quotes.
                    var eventReason =
                        dbContext.EClaimsConstants.Where(item => item.Name == "EVENT_REASON").ToList()
                        .FirstOrDefault(item => item.Value == this.nullifyReason);

                    // The log row is filled in stages and saved only at the end; if any later step
                    // throws, no log row is written.
                    EClaimsLog log = new EClaimsLog
                    {
                        Who = this.userName,
                        When = DateTime.Now,
                        What = string.IsNullOrEmpty(this.nullifyReason) ? (isRestoreResponse? "Restore Response" : "Submitted") : "Void "+ Environment.NewLine + "'" + eventReason?.Description + "'",
                        Name = string.IsNullOrEmpty(this.nullifyReason) ? (isRestoreResponse ? "Restore Response" : "Submit") :  "Void"
                    };

                    if (isInvoice)
                    {
                        step = 1;
                        Invoice = dbContext.InvoceGeneralInfoes.Find(invoiceId);
                        if (Invoice == null)
                        {
                            throw new Exception("Invoice not found");
                        }

                        // A stored MessageId is kept; currentMessageId is only used to fill an
                        // empty one, and it must then be non-empty. The change is saved with the
                        // log row by the SaveChanges call at the end of the constructor.
                        step = 11;
                        if (string.IsNullOrEmpty(Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId))
                        {
                            step = 12;
                            if (string.IsNullOrEmpty(currentMessageId))
                            {
                                throw new Exception("Message Id is empty.");
                            }
                            Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId = currentMessageId;
                        }

                        step = 13;
                        var _eclaims = Invoice.EHCInvoice.EClaimsEHCInvoice;
                        var status = Invoice.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus;

                        step = 14;
                        double id;
                        // TPID must parse as a number because Third_Party is keyed by a double; a
                        // failed parse stops loading, whereas the second insurer below is
                        // optional.
                        if (!double.TryParse(Invoice.EHCInvoice.TPID, out id))
                        {
                            throw new Exception("TPID insurance key is not valid");
                        }
                        step = 15;
                        Insurance = dbContext.Third_Party.Find(id);

                        step = 16;
                        // When TPID2 does not parse, InsuranceSecond stays null and no lookup is
                        // made.
                        if (double.TryParse(Invoice.EHCInvoice.TPID2, out id))
                        {
                            InsuranceSecond = dbContext.Third_Party.Find(id);
                        }

                        step = 17;
                        LicensingBody = dbContext.EClaimsLicensingBodies.Find(int.Parse(Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderLicensingBodyId));

                        step = 18;
                        var client = Invoice.Client_Case.Client;
                        var items = Invoice.InvoiceItemDetails;

                        Provider = dbContext.eClaimsProviderRegistrations.Find(Invoice.EHCInvoice.EClaimsEHCInvoice.ProviderRegistrationId);

                        log.DocumentType = "Invoice";
                        log.InvoiceId = Invoice.InvoiceID;
                        // A void logs the separate NullifyMessageId, while a submit or restore
                        // logs the claim's own MessageId.
                        log.MessageId = string.IsNullOrEmpty(this.nullifyReason)? Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId : Invoice.EHCInvoice.EClaimsEHCInvoice.NullifyMessageId;
                        step = 19;
                    }
                    else
                    {
                        step = 2;
                        Predetermination = dbContext.PaperWorks.Find(invoiceId);

                        step = 21;
                        if (Predetermination == null)
                        {
                            throw new Exception("Predetermination not found");
                        }

                        step = 22;
                        if (string.IsNullOrEmpty(Predetermination.EClaimsPred.MessageId))
                        {
                            step = 23;
                            if (string.IsNullOrEmpty(currentMessageId))
                            {
                                throw new Exception("Message Id is empty.");
                            }
                            step = 24;
                            Predetermination.EClaimsPred.MessageId = currentMessageId;
                        }

                        step = 25;
                        var _eClaims = Predetermination.EClaimsPred;
                        var status = Predetermination.EClaimsPred.DeliveryStatus;
                        // Goods and services rows are matched on ReportID, the same key used to
                        // find the predetermination.
                        OcfFGoodsAndServices = dbContext.OCFGoodsAndServices.Where(service => service.ReportID == invoiceId).ToList();

                        step = 26;
                        double id;
                        // Same rule as the invoice path: the first insurer id must be numeric and
                        // the second is optional.
                        if (!double.TryParse(Predetermination.EClaimsPred.EHC1CompanyId, out id))
                        {
                            throw new Exception("TPID insurance key is not valid");
                        }
                        Insurance = dbContext.Third_Party.Find(id);

                        step = 27;
                        if (double.TryParse(Predetermination.EClaimsPred.EHC2CompanyId, out id))
                        {
                            InsuranceSecond = dbContext.Third_Party.Find(id);
                        }
                        LicensingBody = dbContext.EClaimsLicensingBodies.Find(int.Parse(Predetermination.EClaimsPred.ProviderLicensingBodyId));

                        var client = Predetermination.Client_Case.Client;
                        var ocfCarePlan = OcfFGoodsAndServices;
                        var goods = Predetermination.EClaimsPred.CasePlan;

                        step = 28;
                        Provider = dbContext.eClaimsProviderRegistrations.Find(Predetermination.EClaimsPred.ProviderRegistrationId);

                        log.DocumentType = "Pred";
                        log.InvoiceId = Predetermination.ReportID;
                        log.MessageId = Predetermination.EClaimsPred.MessageId;
                        step = 29;
                    }

                    step = 3;
                    // Takes whichever Business_Center row comes first; the facility data is
                    // required for both invoice and predetermination.
                    Facility = dbContext.Business_Center.FirstOrDefault();
                    if (Facility == null)
                    {
                        throw new Exception("Facility is not exist");
                    }

                    // CANO is stored as text but must be an integer; "1234" becomes 1234, while
                    // "12A" stops loading with an error.
                    if (!int.TryParse(Facility.CANO, out int intTemp))
                    {
                        throw new Exception("CANO is not integer");
                    }
                    CANO = intTemp;

                    step = 4;
                    // Sets default provider type
                    if (Provider?.WorkLocationNumber == Facility.eClaimsWLN && Facility.eClaimsIsAvailable)
                    {
                        IsIndividualProvider = false;
                    }
                    else
                    {
                        IsIndividualProvider = true;
                    }

                    step = 5;
                    // Each constructed request takes the next event number from the facility row,
                    // for example 41 becomes 42 and the log EventId is "42"; the increment is
                    // saved by the same SaveChanges call as the log row.
                    Facility.eClaimEventId++;
                    log.EventId = Facility.eClaimEventId.ToString();
                    step = 6;
                    dbContext.EClaimsLogs.Add(log);
                    // This single save also persists any MessageId filled in above, since the
                    // loaded entities are tracked by this context.
                    dbContext.SaveChanges();
                    step = 7;
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                var exceptionMessage = GetExceptionMessage(ex);
                Log.Error($"ChiroPhysioClaimRequest copnstructor (step {step}): {exceptionMessage}");
            }
        }

        /// <summary>
        /// Builds a readable error text from a response. Numbering runs on across the error list
        /// and the issue list: two errors followed by one issue are numbered 1, 2 and 3. The
        /// helpdesk line is added only when the error list had entries, and the separately passed
        /// errors or warnings are appended last as bare descriptions, one per line.
        /// </summary>
        private static string GetSubmissionErrorDescription(AbstractResponseData rd, List<ErrorOrWarning> errorsOrWarnings)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Submission errors");

            if (!string.IsNullOrEmpty(rd.ACKNOWLEDGMENT_CODE_VALUE))
            {
                sb.AppendLine($"AcknowledgementCode: {rd.ACKNOWLEDGMENT_CODE_VALUE}");
            }

            int index = 1;
            foreach (var error in rd.ERRORS_OR_WARNINGS.OrderBy(er => er.MESSAGE_TYPE))
            {
                sb.AppendLine($"{index}. Type: {error.MESSAGE_TYPE}");
                if (!string.IsNullOrEmpty(error.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT))
                {
                    sb.AppendLine($"Location: {error.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT}");
                }
                sb.AppendLine($"Description: {error.MESSAGE_DESCRIPTION.MESSAGE_DESCRIPTION_CONTENT}");
                index++;
            }

            // index is still 1 only when the response carried no errors or warnings.
            if (index > 1)
            {
                sb.AppendLine("  ")
                  .AppendLine("PLEASE CALL HELPDESK 555-010-0100 x2");
            }

            foreach (var issue in rd.CAUSED.OrderBy(er => er.ISSUE_TYPE_CD))
            {
                sb.AppendLine($"{index}. Type: {issue.ISSUE_TYPE_CD}");
                if (!string.IsNullOrEmpty(issue.MESSAGE_ISSUE_LOCATION.MESSAGE_ISSUE_LOCATION_CONTENT))
                {
                    sb.AppendLine($"Location: {issue.MESSAGE_ISSUE_LOCATION.MESSAGE_ISSUE_LOCATION_CONTENT}");
                }
                sb.AppendLine($"Description: {issue.ISSUE_DETAILS.ISSUE_DETAILS_CONTENT}");
                index++;
            }

            if (errorsOrWarnings.Count > 0)
            {
                sb.AppendLine(
                    string.Join(Environment.NewLine, errorsOrWarnings.Select(er => er.MESSAGE_DESCRIPTION_CONTENT).ToArray()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes one log row in its own database context, so it works even when the request object
        /// failed to load. The operation name is matched against the LogNames constants; without a
        /// match, Name becomes "Unknown" and What is null. A non-empty error description records a
        /// fixed sender name instead of the command's user. Any exception here is only logged and
        /// not passed on.
        /// </summary>
        private static void SaveToLog(AbstractEClaimCommand command, string docType, string operationName, string status, string errorDescription = null)
        {
            try
            {
                using (UniversalCPR db = new UniversalCPR(command.ConnectionString))
                {
                    var constant = db.EClaimsConstants.Where(item => item.Name == "LogNames").FirstOrDefault(i => i.Value == operationName);

                    string who = string.IsNullOrEmpty(errorDescription) ? command.UserName : "TELUS";
                    EClaimsLog log = new EClaimsLog
                    {
                        DocumentType = docType,
                        InvoiceId = command.InvoiceId,
                        Name = constant?.Description ?? "Unknown",
                        What = constant?.Value,
                        Who = who,
                        When = DateTime.Now,
                        ErrorDescription = errorDescription,
                        Status = status
                    };

                    db.EClaimsLogs.Add(log);
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                var exceptionMessage = GetExceptionMessage(ex);
                Log.Error(exceptionMessage);
            }
        }

        /// <summary>
        /// Submits an invoice claim. A null command is ignored. Both a load failure and a parse
        /// failure are carried in result.LastException, and post-processing runs in either case.
        /// </summary>
        public static void RequestChiroPhysio(RequestCommand command)
        {
            if (command == null)
            {
                return;
            }
            int step = 0;
            ResultChiroPhysio result = new ResultChiroPhysio();
            try
            {
                // isInvoice is true and isRestoreResponse false, so the audit row is written as a
                // submit.
                ChiroPhysioClaimRequest request = new ChiroPhysioClaimRequest(
                    command.InvoiceId, command.CurrentMessageId, command.ClientMachineName, command.UserName, command.ConnectionString, true, false);
                step = 1;
                if (request.LastException != null)
                {
                    result.LastException = request.LastException;
                }
                else
                {
                    var chiropractorClaimRequest = request.CreateChiroPhysioRequest();

                    step = 2;
                    result = request.requestManager.SendChiroPhysioRequest(chiropractorClaimRequest);
                    step = 3;
                    if (result.LastException == null)
                    {
                        command.ErrorsOrWarnings.AddRange(result.ErrorsOrWarnings);

                        try
                        {
                            // The response is applied to the claim only when there are no errors
                            // or warnings from either source and the acknowledgement code is "AA".
                            if (result.ErrorsOrWarnings.Count == 0 && result.RD.ERRORS_OR_WARNINGS.Count == 0 && result.RD.ACKNOWLEDGMENT_CODE_VALUE == "AA")
                            {
                                request.ParseChiroPhysioResponse(result, chiropractorClaimRequest.TD as RequestData, false);
                            }
                        }
                        catch (Exception ex)
                        {
                            result.LastException = ex;
                            Log.Error($"  ParseChiroPhysioResponse (InvoiceId={command.InvoiceId}): {ex.Message}");
                        }
                    }
                }
                step = 4;
                // Runs even when loading failed, with result holding that exception and no
                // response data.
                PostProcessing(command, result);
            }
            catch (Exception ex)
            {
                var exceptionMessage = GetExceptionMessage(ex);
                command.ExceptionMessage = exceptionMessage;

                Log.Error($"RequestChiroPhysio (InvoiceId={command.InvoiceId}, step {step}): {exceptionMessage}");
                SaveToLog(command, "Invoice", "Error", string.Empty, exceptionMessage);
                // Returns early so the exception message just stored on the command is not
                // overwritten below.
                return;
            }

            // On success this sets ExceptionMessage to null; otherwise it carries the load, send
            // or parse failure.
            command.ExceptionMessage = result.LastException?.Message;
        }

        /// <summary>
        /// Voids a submitted invoice claim. Passing NullifyReason makes the constructor log a void
        /// entry with the NullifyMessageId. Unlike the submit path, the response is parsed without
        /// checking the acknowledgement code, and command.ExceptionMessage is set only by the outer
        /// catch, so a failure held in result is passed on only through NullifyPostProcessing.
        /// </summary>
        public static void NullifyRequestChiroPhysio(NullifyRequestCommand command)
        {
            int step = 0;
            NullifyResultChiroPhysio result = new NullifyResultChiroPhysio();
            try
            {
                // No null check on command here; a null command throws and reaches the outer
                // catch.
                ChiroPhysioClaimRequest request = new ChiroPhysioClaimRequest(
                    command.InvoiceId, command.CurrentMessageId, command.ClientMachineName, command.UserName, command.ConnectionString, true, false, command.NullifyReason);
                if (request.LastException != null)
                {
                    result.LastException = request.LastException;
                }
                else
                {
                    step = 1;
                    var nullifyClaimRequest = request.CreateNullifyChiroPhysioRequest();

                    step = 2;
                    result = request.requestManager.SendNullifyChiroPhysioRequest(nullifyClaimRequest);
                    step = 3;
                    if (result.LastException == null)
                    {
                        command.ErrorsOrWarnings.AddRange(result.ErrorsOrWarnings);

                        try
                        {
                            if (result.ErrorsOrWarnings.Count == 0 && result.RD.ERRORS_OR_WARNINGS.Count == 0)
                            {
                                // Update claim data with response data
                                request.ParseNullifyChiroPhysioResponse(result, nullifyClaimRequest.TD as NullifyRequestData);
                            }
                        }
                        catch (Exception ex)
                        {
                            result.LastException = ex;
                            Log.Error($"  ParseNullifyChiroPhysioResponse (InvoiceId={command.InvoiceId}): {ex.Message}");
                        }
                    }
                }
                step = 4;
                NullifyPostProcessing(command, result);
            }
            catch (Exception ex)
            {
                var exceptionMessage = GetExceptionMessage(ex);
                command.ExceptionMessage = exceptionMessage;

                Log.Error($"NullifyRequestChiroPhysio (InvoiceId={command.InvoiceId}, step {step}): {exceptionMessage}");
                SaveToLog(command, "Invoice", "Error", string.Empty, $"Nullify request error: {exceptionMessage}");
            }
        }

        /// <summary>
        /// Sends a predetermination: isInvoice is false, so the constructor loads a PaperWork
        /// record and its goods and services, and errors are logged under the "Pred" document type.
        /// As with the void path, ExceptionMessage is set only when the outer catch runs, and
        /// PredPostProcessing receives any load or parse failure through result.
        /// </summary>
        public static void PredeterminationRequestChiroPhysio(PredeterminationRequestCommand command)
        {

            PredeterminationResultChiroPhysio result = new PredeterminationResultChiroPhysio();
            int step = 0;
            try
            {
                ChiroPhysioClaimRequest request = new ChiroPhysioClaimRequest(
                    command.InvoiceId, command.CurrentMessageId, command.ClientMachineName, command.UserName, command.ConnectionString, false, false);
                if (request.LastException != null)
                {
                    result.LastException = request.LastException;
                }
                else
                {
                    step = 1;
                    var predeterminationClaimRequest = request.CreatePredeterminationChiroPhysioRequest();
                    step = 2;
                    result = request.requestManager.SendPredeterminationChiroPhysioRequest(predeterminationClaimRequest);
                    step = 3;
                    if (result.LastException == null)
                    {
                        command.ErrorsOrWarnings.AddRange(result.ErrorsOrWarnings);

                        try
                        {
                            // Same gate as the invoice submit: no errors from either source and an
                            // "AA" acknowledgement.
                            if(result.ErrorsOrWarnings.Count == 0 && result.RD.ERRORS_OR_WARNINGS.Count == 0 && result.RD.ACKNOWLEDGMENT_CODE_VALUE == "AA")
                            {
                                // Update claim data with response data
                                request.ParsePredeterminationChiroPhysioResponse(result, predeterminationClaimRequest.TD as PredeterminationRequestData);
                            }
                        }

                        catch (Exception ex)
                        {
                            Log.Error($"  ParsePredeterminationChiroPhysioResponse (InvoiceId={command.InvoiceId}): {ex.Message}");
                            result.LastException = ex;
                        }
                    }
                }
                step = 4;
                PredPostProcessing(command, result);
            }
            catch (Exception ex)
            {
                var exceptionMessage = GetExceptionMessage(ex);
                command.ExceptionMessage = exceptionMessage;

                Log.Error($"PredeterminationRequestChiroPhysio (InvoiceId={command.InvoiceId}, step {step}): {exceptionMessage}");
                SaveToLog(command, "Pred", "Error", string.Empty, exceptionMessage);
            }
        }

        /// <summary>
        /// Fetches the response again for an invoice that was already sent, without sending a new
        /// claim. Unlike the other entry points, a load or fetch failure is rethrown so it goes
        /// straight to the outer catch, and post-processing is then skipped.
        /// </summary>
        public static void RestoreResponseChiroPhysio(RestoreResponseCommand command)
        {
            int step = 0;
            try
            {
                step = 1;
                // isRestoreResponse true makes the audit row read "Restore Response".
                var request = new ChiroPhysioClaimRequest(command.InvoiceId, command.CurrentMessageId, command.ClientMachineName, command.UserName, command.ConnectionString, true, true);

                if (request.LastException != null)
                {
                    throw request.LastException;
                }

                step = 2;
                // The claim message is built only so that its TD can be passed to the parser
                // below; it is not sent.
                var chiropractorClaimRequest = request.CreateChiroPhysioRequest();

                step = 3;
                // The earlier response is fetched by the stored MessageId and InvoiceSentDate, so
                // both must have been set by a previous submission.
                var result = request.requestManager.RestoreChiroPhysioResponse(request.Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId, request.Invoice.EHCInvoice.EClaimsEHCInvoice.InvoiceSentDate);
                step = 4;
                if (result.LastException != null)
                {
                    throw result.LastException;
                }

                command.ErrorsOrWarnings.AddRange(result.ErrorsOrWarnings);

                try
                {
                    if (result.ErrorsOrWarnings.Count == 0 && result.RD.ERRORS_OR_WARNINGS.Count == 0 && result.RD.ACKNOWLEDGMENT_CODE_VALUE == "AA")
                    {
                        // The final true argument tells the parser this is a restored response
                        // rather than a new submission.
                        request.ParseChiroPhysioResponse(result, chiropractorClaimRequest.TD as RequestData, true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"  ParseChiroPhysioResponse (InvoiceId={command.InvoiceId}): {ex.Message}");
                    // A parse failure is kept in result instead of being rethrown, so
                    // post-processing still runs and receives it.
                    result.LastException = ex;
                }
                step = 5;
                PostProcessing(command, result);
            }
            catch (Exception ex)
            {
                var exceptionMessage = GetExceptionMessage(ex);
                command.ExceptionMessage = exceptionMessage;

                Log.Error($"RestoreResponseChiroPhysio (InvoiceId={command.InvoiceId}, step {step}): {exceptionMessage}");
                SaveToLog(command, "Invoice", "Error", string.Empty, $"Restore response error: {exceptionMessage}");
            }
        }
    }
}
