/*
 * Restores the stored responses to Chiro/Physio nullify and predetermination requests and records
 * the outcome in the database and the log. Each public entry point builds a
 * ChiroPhysioClaimRequest in restore mode, rebuilds the request model, and asks requestManager for
 * the response by the saved message id and sent date. It parses the response into the database
 * only when it carries no errors, then passes the result to a post-processing method. That method
 * opens its own UniversalCPR context, finds the row by command.InvoiceId and adjusts its message
 * id and delivery status. Exceptions are not rethrown to the caller; they end up in
 * command.ExceptionMessage and the log.
 */
using EClaimsLib.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

using EClaimsLib;

using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.EClaimsProcess;
using UniversalInfrastructure.Communication.EClaimsProcess.AbstractLayer;

using Veldenia.Models;
using System.Data.Entity;          // Действия с Entity Framework (ибо), Database, DBContext
using System.Data;                 // Действия с СУБД
using UniversalInfrastructure;     // TPath


namespace EClaimsProcess.Requests
{
    /// <summary>
    /// Класс составления и отправки запросов очереди Chiro
    /// </summary>
    internal partial class ChiroPhysioClaimRequest
    {
        #region  System InWork methods
        /// <summary>
        /// Restores a nullify response for an invoice. The caller learns of any failure only
        /// through command.ExceptionMessage, command.ErrorsOrWarnings and command.SubmittionErrors,
        /// because nothing is rethrown.
        /// </summary>
        public static void NullifyRestoreResponseChiroPhysio(RestoreNullifyResponseCommand command)
        {
            // Holds the last stage reached so the error log can place a failure; for example, an
            // exception from RestoreNullifyChiroPhysioResponse is logged as "step 4".
            int step = 0;
            try
            {
                // The constructor reports its own failure through LastException rather than
                // throwing, so the next line must rethrow it before proc is used.
                step = 1; ChiroPhysioClaimRequest proc = new ChiroPhysioClaimRequest(command.InvoiceId, command.CurrentMessageId, command.ClientMachineName, command.UserName, command.ConnectionString, isInvoice: true, isRestoreResponse: true, nullifyReason: command.NullifyReason);
                step = 2; if (proc.LastException != null) throw proc.LastException;

                // Получаем модель запроса на аннулирование
                step = 3; var request = proc.CreateNullifyChiroPhysioRequest();
                // Запрашиваем ответ на аннулирование
                step = 4; NullifyResultChiroPhysio result = proc.requestManager.RestoreNullifyChiroPhysioResponse(proc.Invoice.EHCInvoice.EClaimsEHCInvoice.MessageId, proc.Invoice.EHCInvoice.EClaimsEHCInvoice.InvoiceSentDate);
                // A transport or read failure skips parsing and post-processing entirely and goes
                // straight to the outer catch.
                step = 5; if (result.LastException != null) throw result.LastException;
                // Добавляем описание ошибки или предупреждения в текущиий payment
                command.ErrorsOrWarnings.AddRange(result.ErrorsOrWarnings);
                // A parse failure is kept on result.LastException instead of aborting, so
                // NullifyPostProcessing still runs and turns the exception text into a submission
                // error. Unlike the predetermination path, the acknowledgment code is not checked
                // here; NullifyPostProcessing checks it.
                try
                {
                    // Заполняем поля БД на основании ответа, если ответ корректный
                    if (result.ErrorsOrWarnings.Count == 0 && result.RD.ERRORS_OR_WARNINGS.Count == 0)
                        proc.ParseNullifyChiroPhysioResponse(result, request.TD as NullifyRequestData);
                }
                catch (Exception ex)
                {
                    Log.Error($"  ParseNullifyChiroPhysioResponse (InvoiceId={command.InvoiceId}): {ex.Message}");
                    result.LastException = ex;
                }
                // Runs whether or not parsing happened, so every restored response gets a status
                // decision.
                step = 6; NullifyPostProcessing(command, result);
            }
            catch (Exception e)
            {
                // Any exception in the steps above, including a missing invoice row thrown by
                // NullifyPostProcessing, ends here and is logged under the "Invoice" category.
                string error = GetExceptionMessage(e);
                command.ExceptionMessage = error;
                Log.Error($"NullifyRestoreResponseChiroPhysio (InvoiceId={command.InvoiceId}, step {step}): {error}");
                SaveToLog(command, "Invoice", "Error", string.Empty, "Restore nullify response error: " + error);
            }
        }

        /// <summary>
        /// Predetermination counterpart of the nullify restore. It builds the processor with
        /// isInvoice false and looks up the response by Predetermination.EClaimsPred.MessageId and
        /// SentDate.
        /// </summary>
        public static void PredeterminationRestoreResponseChiroPhysio(RestorePredeterminationResponseCommand command)
        {
            int step = 0;
            try
            {
                // Here step is still 0 while the constructor runs, so a thrown constructor error
                // logs as step 0 and a reported LastException as step 1.
                ChiroPhysioClaimRequest proc = new ChiroPhysioClaimRequest(command.InvoiceId, command.CurrentMessageId, command.ClientMachineName, command.UserName, command.ConnectionString, isInvoice: false, isRestoreResponse: true, nullifyReason: null);
                step = 1; if (proc.LastException != null) throw proc.LastException;

                // Получаем модель запроса на Predetermination
                step = 2; var request = proc.CreatePredeterminationChiroPhysioRequest();
                // Запрашиваем ответ на Predetermination
                step = 3; PredeterminationResultChiroPhysio result = proc.requestManager.RestorePredeterminationChiroPhysioResponse(proc.Predetermination.EClaimsPred.MessageId, proc.Predetermination.EClaimsPred.SentDate);
                step = 4; if (result.LastException != null) throw result.LastException;
                // Добавляем описание ошибки или предупреждения в текущиий payment
                command.ErrorsOrWarnings.AddRange(result.ErrorsOrWarnings);
                // Parsing also requires acknowledgment code "AA", so a rejected but error-free
                // response is left to PredPostProcessing without touching the database.
                try
                {
                    // Заполняем поля БД на основании ответа, если ответ корректный
                    if (result.ErrorsOrWarnings.Count == 0 && result.RD.ERRORS_OR_WARNINGS.Count == 0 && result.RD.ACKNOWLEDGMENT_CODE_VALUE == "AA")
                        proc.ParsePredeterminationChiroPhysioResponse(result, request.TD as PredeterminationRequestData);
                }
                catch (Exception ex)
                {
                    Log.Error($"  ParsePredeterminationChiroPhysioResponse (InvoiceId={command.InvoiceId}): {ex.Message}");
                    result.LastException = ex;
                }
                // PredPostProcessing sees result.LastException if parsing failed and adds its
                // message to the error description.
                step = 5; PredPostProcessing(command, result);
            }
            catch (Exception e)
            {
                string error = GetExceptionMessage(e);
                command.ExceptionMessage = error;
                Log.Error($"PredeterminationRestoreResponseChiroPhysio (InvoiceId={command.InvoiceId}, step {step}): {error}");
                // Logged under the "Pred" category so predetermination entries stay apart from
                // invoice entries.
                SaveToLog(command, "Pred", "Error", string.Empty, "Restore Pred response error: " + error);
            }
        }
        #endregion

        

        /// <summary>
        /// Decides an invoice's state after a submission result, with three outcomes. A code other
        /// than "AA" is a rejection. "AA" with an unparsed response is a read failure. "AA" with a
        /// parsed response leaves the row untouched.
        /// </summary>
        private static void PostProcessing(AbstractEClaimCommand command, ResultChiroPhysioBase result)
        {
            using (UniversalCPR db = new UniversalCPR(command.ConnectionString))
            {
                if (result.RD.ACKNOWLEDGMENT_CODE_VALUE != "AA")
                {
                    // The exception message is added to both lists so that
                    // GetSubmissionErrorDescription includes it and the command reports it.
                    if (result.LastException != null)
                    {
                        result.ErrorsOrWarnings.Add(new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = result.LastException.Message });
                        command.ErrorsOrWarnings.Add(new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = result.LastException.Message });
                    }
                    string messageDescription = GetSubmissionErrorDescription(result.RD, result.ErrorsOrWarnings);
                    command.SubmittionErrors = messageDescription;
                    // The invoice is located by primary key using command.InvoiceId; a missing row
                    // is treated as fatal.
                    EClaimsEHCInvoice invoice = db.EClaimsEHCInvoices.Find(command.InvoiceId);
                    if (invoice == null)
                    {
                        throw new Exception($"PostProcessing: no EClaimsEHCInvoice for InvoiceId={command.InvoiceId}");
                    }
                    string messageId = invoice.MessageId;
                    string deliveryStatus = invoice.DeliveryStatus;
                    // A timeout keeps MessageId and only marks the row "Submission Failed".
                    // SaveChanges is skipped when the status already has that value.
                    if (messageDescription.Contains("TimeoutException"))
                    {
                        if (deliveryStatus != "Submission Failed")
                        {
                            deliveryStatus = "Submission Failed";
                            invoice.DeliveryStatus = deliveryStatus;
                            db.SaveChanges();
                        }
                        SaveToLog(command, "Invoice", "Error", deliveryStatus, messageDescription);
                        return;
                    }
                    // On any other rejection, clearing MessageId and DeliveryStatus puts the
                    // invoice back in the state logged as "Draft".
                    invoice.MessageId = null;
                    invoice.DeliveryStatus = null;
                    db.SaveChanges();
                    SaveToLog(command, "Invoice", "Error", "Draft", messageDescription);
                }
                else if (!result.RD.ISPARSED)
                {
                    // For example, a parse error "Bad XML" gives "Unable to read response. Bad
                    // XML".
                    string messageDescription = result.LastException != null ? "Unable to read response. " + result.LastException.Message : "Unable to read response.";
                    EClaimsEHCInvoice invoice = db.EClaimsEHCInvoices.Find(command.InvoiceId);
                    if (invoice == null)
                    {
                        throw new Exception($"PostProcessing: no EClaimsEHCInvoice for InvoiceId={command.InvoiceId}");
                    }
                    string deliveryStatus = invoice.DeliveryStatus;
                    // IsParsed is set to false only on the transition into "Submission Failed". A
                    // row that already has that status is not written again.
                    if (deliveryStatus != "Submission Failed")
                    {
                        deliveryStatus = "Submission Failed";
                        invoice.DeliveryStatus = deliveryStatus;
                        invoice.IsParsed = false;
                        db.SaveChanges();
                    }
                    SaveToLog(command, "Invoice", "Error", deliveryStatus, messageDescription);
                }
            }
        }

        /// <summary>
        /// Handles a nullify result. It never changes DeliveryStatus; only NullifyMessageId may be
        /// cleared. The invoice is loaded before any branch, so a missing row throws even for a
        /// clean response.
        /// </summary>
        private static void NullifyPostProcessing(AbstractEClaimCommand command, ResultChiroPhysioBase result)
        {
            using (UniversalCPR db = new UniversalCPR(command.ConnectionString))
            {
                EClaimsEHCInvoice invoice = db.EClaimsEHCInvoices.Find(command.InvoiceId);
                if (invoice == null)
                {
                    throw new Exception($"NullifyPostProcessing: no EClaimsEHCInvoice for InvoiceId={command.InvoiceId}");
                }

                // Kept so log entries record the status the invoice had when the nullify result
                // arrived.
                string formerDeliveryStatus = invoice.DeliveryStatus;
                // Treated as a failure when the code is not "AA" or the response lists any CAUSED
                // or ERRORS_OR_WARNINGS entry. This is stricter than the invoice and
                // predetermination checks.
                if (result.RD.ACKNOWLEDGMENT_CODE_VALUE != "AA" || result.RD.CAUSED.Count != 0 || result.RD.ERRORS_OR_WARNINGS.Count != 0)
                {
                    if (result.LastException != null)
                    {
                        result.ErrorsOrWarnings.Add(new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = result.LastException.Message });
                        command.ErrorsOrWarnings.Add(new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = result.LastException.Message });
                    }
                    string messageDescription = GetSubmissionErrorDescription(result.RD, result.ErrorsOrWarnings);
                    command.SubmittionErrors = messageDescription;
                    // Logged before the timeout test, so both timeout and rejection produce a log
                    // entry.
                    SaveToLog(command, "Invoice", "Error", formerDeliveryStatus, messageDescription);
                    string tInvoiceNullifyMessageId = invoice.NullifyMessageId;
                    // After a timeout, NullifyMessageId stays set; any other rejection clears it
                    // below.
                    if (messageDescription.Contains("TimeoutException"))
                    {
                        return;
                    }
                    invoice.NullifyMessageId = null;
                    db.SaveChanges();
                }
                else if (!result.RD.ISPARSED)
                {
                    // A nullify response that cannot be read is only reported and logged; the
                    // database row is left unchanged.
                    string messageDescription = result.LastException != null ? "Unable to read response. " + result.LastException.Message : "Unable to read response.";
                    command.SubmittionErrors = messageDescription;
                    SaveToLog(command, "Invoice", "Error", formerDeliveryStatus, messageDescription);
                }
            }
        }

        /// <summary>
        /// Same decision logic as PostProcessing, applied to the EClaimsPreds row and logged under
        /// "Pred".
        /// </summary>
        private static void PredPostProcessing(AbstractEClaimCommand command, ResultChiroPhysioBase result)
        {
            using (UniversalCPR db = new UniversalCPR(command.ConnectionString))
            {
                if (result.RD.ACKNOWLEDGMENT_CODE_VALUE != "AA")
                {
                    if (result.LastException != null)
                    {
                        result.ErrorsOrWarnings.Add(new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = result.LastException.Message });
                        command.ErrorsOrWarnings.Add(new ErrorOrWarning { MESSAGE_DESCRIPTION_CONTENT = result.LastException.Message });
                    }
                    string messageDescription = GetSubmissionErrorDescription(result.RD, result.ErrorsOrWarnings);
                    command.SubmittionErrors = messageDescription;
                    // The predetermination row is found by command.InvoiceId used as its key.
                    EClaimsPred eClaimsPred = db.EClaimsPreds.Find(command.InvoiceId);
                    if (eClaimsPred == null)
                    {
                        throw new Exception($"PredPostProcessing: no EClaimsPred for InvoiceId={command.InvoiceId}");
                    }
                    string messageId = eClaimsPred.MessageId;
                    string deliveryStatus = eClaimsPred.DeliveryStatus;
                    // As with invoices, a timeout keeps MessageId and only forces "Submission
                    // Failed".
                    if (messageDescription.Contains("TimeoutException"))
                    {
                        if (deliveryStatus != "Submission Failed")
                        {
                            deliveryStatus = "Submission Failed";
                            eClaimsPred.DeliveryStatus = deliveryStatus;
                            db.SaveChanges();
                        }
                        SaveToLog(command, "Pred", "Error", deliveryStatus, messageDescription);
                        return;
                    }
                    // Clearing both fields returns the predetermination to the state logged as
                    // "Draft".
                    eClaimsPred.MessageId = null;
                    eClaimsPred.DeliveryStatus = null;
                    db.SaveChanges();
                    SaveToLog(command, "Pred", "Error", "Draft", messageDescription);
                }
                else if (!result.RD.ISPARSED)
                {
                    string messageDescription = result.LastException != null ? "Unable to read response. " + result.LastException.Message : "Unable to read response.";
                    EClaimsPred eClaimsPred = db.EClaimsPreds.Find(command.InvoiceId);
                    if (eClaimsPred == null)
                    {
                        throw new Exception($"PredPostProcessing: no EClaimsPred for InvoiceId={command.InvoiceId}");
                    }
                    string deliveryStatus = eClaimsPred.DeliveryStatus;
                    if (deliveryStatus != "Submission Failed")
                    {
                        deliveryStatus = "Submission Failed";
                        eClaimsPred.DeliveryStatus = deliveryStatus;
                        // Set only when the status changes, matching the invoice branch.
                        eClaimsPred.IsParsed = false;
                        db.SaveChanges();
                    }
                    SaveToLog(command, "Pred", "Error", deliveryStatus, messageDescription);
                }
            }
        }
    }
}
