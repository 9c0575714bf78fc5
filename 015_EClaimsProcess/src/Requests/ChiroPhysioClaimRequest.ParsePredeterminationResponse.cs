/*
 * Takes a chiropractic/physiotherapy predetermination reply and records it against the PaperWork
 * row named by the request's invoice grouping identifier. It updates that row's dates and statuses
 * and reduces every component's adjudication result code to one overall code. It builds a
 * numbered, de-duplicated notes text and stores it with the patient and policy details as an
 * eClaimsResponse, together with a log entry. After a first save assigns the response its Id, it
 * adds per-line-item, error and caused rows keyed by that Id and saves again.
 */
using EClaimsLib;
using EClaimsLib.Model;
using EClaimsLib.Model.Predetermination;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Veldenia.Models;

namespace EClaimsProcess.Requests
{
    internal partial class ChiroPhysioClaimRequest
    {
        /// <summary>
        /// Needs response.RD to be a PredeterminationResponseData and a PaperWork row to exist for
        /// the request; otherwise it throws before anything is saved. The class fields
        /// connectionString, userName and ResponseStatuses are read here.
        /// </summary>
        private void ParsePredeterminationChiroPhysioResponse(PredeterminationResultChiroPhysio response, PredeterminationRequestData requestData)
        {
            // The `as` cast yields null for any other RD type, so the check below stops the method
            // before a database context is opened.
            PredeterminationResponseData predResponseData = response.RD as PredeterminationResponseData;
            if (predResponseData == null)
            {
                throw new Exception("ParsePredeterminationChiroPhysioResponse: response.RD as PredeterminationResponseData == null!");
            }

            // The policy holder identifier is split on '.', and InsuranceCompanyMemberId later
            // takes part [1]. An identifier with no '.', or an empty one, leaves the member id null.
            var policyId = string.IsNullOrEmpty(predResponseData.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT) ? null : predResponseData.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT.Split('.');
            // Part [0] of this split becomes InsuranceCompanyClaimId and the log's CPN; for
            // example "123.4" gives "123". An empty value leaves both null.
            var adjInvIdentifierExtArr = string.IsNullOrEmpty(predResponseData.PAYMENT_REASON.ADJUDICATED_RESULTS_IDENTIFIER_EXT) ? null : predResponseData.PAYMENT_REASON.ADJUDICATED_RESULTS_IDENTIFIER_EXT.Split('.');

            // The context is disposed at the end of the block. The PaperWork edits made below are
            // written by the first SaveChanges, together with the log and response rows.
            using (var _eClaimDbContext = new UniversalCPR(connectionString))
            {


                // The grouping identifier is parsed as a double to form the PaperWork key.
                // Double.Parse throws on non-numeric text, so a malformed identifier fails here
                // rather than at the null check.
                var paperWork = _eClaimDbContext.PaperWorks.Find(Double.Parse(requestData.INVOICE_GROUPING_IDENTIFIERS_EXT));
                if (paperWork == null)
                {
                    throw new Exception($"ParsePredeterminationChiroPhysioResponse: not PaperWork for {requestData.INVOICE_GROUPING_IDENTIFIERS_EXT}");
                }

                // The same two timestamps are stored twice: through DateFromStringShort on
                // PaperWork and through DateFromStringLong on EClaimsPred.
                paperWork.SentDate = DateFromStringShort(requestData.MESSAGE_TIMESTAMP_VALUE);
                paperWork.EClaimsPred.MessageId = requestData.MESSAGE_IDENTIFIER_ROOT;
                paperWork.EClaimsPred.ResponseMessageId = predResponseData.MESSAGE_IDENTIFIER_ROOT;
                paperWork.ReplyDate = DateFromStringShort(predResponseData.MESSAGE_TIMESTAMP_VALUE);
                paperWork.EClaimsPred.SentDate = DateFromStringLong(requestData.MESSAGE_TIMESTAMP_VALUE);
                paperWork.EClaimsPred.ReplyDate = DateFromStringLong(predResponseData.MESSAGE_TIMESTAMP_VALUE);

                // Stays empty when the first branch below is taken, and that empty value is what
                // the response row stores as AdjudicationResultCode.
                var adjudicationResultCode = string.Empty;
                // Flattens every component of every line item into one list of result codes, one
                // entry per component; line items without components add nothing.
                var adjudicationResults = response.LineItems.Where(item => item.Value.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Count > 0).SelectMany(item => item.Value.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT).Select(component => component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD).ToList();

                // An "active" status (case-insensitive, current culture) or a reply with no
                // components counts as delivered with ReportStatus 1. Reaching the else branch
                // therefore guarantees at least one code in the list.
                if (string.Equals(predResponseData.PAYMENT_REASON.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE, "active", StringComparison.CurrentCultureIgnoreCase) || adjudicationResults.Count == 0)
                {
                    paperWork.EClaimsPred.DeliveryStatus = ResponseStatuses["Successfully Delivered"];
                    paperWork.ReportStatus = 1;
                }
                else
                {
                    paperWork.ReportStatus = 2;
                    // ApprovedAmount is only set on this branch, and it becomes null when the
                    // total intent payment text does not parse.
                    paperWork.ApprovedAmount = double.TryParse(predResponseData.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE, out double approvedAmount) ? (double?)approvedAmount : null;

                    // The list is non-empty here, so All gives a real answer. For example,
                    // ["AR","AR"] gives AR, ["AA","AA"] gives AA, and a mix such as ["AA","AR"]
                    // gives AS.
                    if (adjudicationResults.All(item => item == "AR"))
                    {
                        adjudicationResultCode = "AR";
                    }
                    else
                    {
                        adjudicationResultCode = adjudicationResults.All(item => item == "AA") ? "AA" : "AS";
                    }

                    switch (adjudicationResultCode)
                    {
                        case "AA":
                            paperWork.EClaimsPred.DeliveryStatus = "AA";
                            paperWork.RepliedAs = ResponseStatuses["AA"];
                            break;
                        case "AS":
                            paperWork.EClaimsPred.DeliveryStatus = "AS";
                            paperWork.RepliedAs = ResponseStatuses["AS"];
                            break;
                        // Only "AR" can reach this case, because the code above produces just AA,
                        // AS or AR.
                        default:
                            paperWork.EClaimsPred.DeliveryStatus = "AR";
                            paperWork.RepliedAs = ResponseStatuses["AR"];
                            break;
                    }
                }

                var formType = string.Empty;

                // Each required action overwrites formType, so the last action's form code across
                // all payment-reason codes wins; with no actions it stays empty and TypeOfEOB is
                // stored empty.
                foreach (var adjudicationAndInformationCode in predResponseData.PAYMENT_REASON.ADJUDICATION_AND_INFORMATION_CODES.SelectMany(adjudicationAndInformationCodes => adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION))
                {
                    formType = adjudicationAndInformationCode.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE;
                }

                var message = new StringBuilder();

                // Keeps each item's joined text so an item whose text matches an earlier item's is
                // not appended a second time.
                var allItemsMessages = new List<string>();
                // Counts every line item, including ones that are later skipped, so the number
                // label follows the item's position in LineItems.Values.
                var n = 0;
                foreach (var item in response.LineItems.Values)
                {
                    // A fresh list per item; it is passed to GetNotes as the second argument along
                    // with each piece of content.
                    var allMessages = new List<string>();

                    // The number label, such as "1) ", is added before any note so that it leads
                    // the item's joined line.
                    allMessages.AddRange(GetNotes($"{++n}) ", allMessages));
                    var Note = GetPredItemNotes(item);
                    if (!string.IsNullOrEmpty(Note))
                        allMessages.Add(Note);

                    // Component-level codes are gathered before invoice-level ones, which sets the
                    // order of the texts within the item's line.
                    if (item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Count > 0)
                    {
                        foreach (var component in item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT)
                        {
                            foreach (var infCode in component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES)
                            {
                                allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT, allMessages));
                                allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT, allMessages));
                                allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT, allMessages));
                            }
                        }
                    }

                    if (item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
                    {
                        foreach (var infCode in item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES)
                        {
                            allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT, allMessages));
                            allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT, allMessages));
                            allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT, allMessages));
                            allMessages.AddRange(GetNotes(infCode.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT, allMessages));
                        }
                    }

                    // For example, a label plus two notes join as "2)  first second" because the
                    // label already ends in a space.
                    var allMessagesJoin = string.Join(" ", allMessages);

                    // An item whose text is nothing but its label, such as "3)", adds no line, and
                    // neither does an exact repeat of an earlier item's text.
                    if (!allItemsMessages.Contains(allMessagesJoin) && allMessagesJoin.Trim() != $"{n})")
                    {
                        allItemsMessages.Add(allMessagesJoin);
                        if (!string.IsNullOrEmpty(allMessagesJoin))
                        {
                            message.AppendLine(allMessagesJoin);
                        }
                    }
                }

                // A blank line is added only when at least one item line was written, separating
                // the item lines from the payment-reason notes.
                if (!string.IsNullOrEmpty(message.ToString()))
                {
                    message.AppendLine("");
                }

                var paymentReasonMessages = new List<string>();

                // When payment-reason codes exist, their notes follow one blank line, each note on
                // its own line, in the order GetNotes returned them.
                if (predResponseData.PAYMENT_REASON.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
                {
                    foreach (var adjudicationAndInformationCodes in predResponseData.PAYMENT_REASON.ADJUDICATION_AND_INFORMATION_CODES)
                    {
                        paymentReasonMessages.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_DETAILS_CONTENT, paymentReasonMessages));
                        paymentReasonMessages.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT, paymentReasonMessages));
                        paymentReasonMessages.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT, paymentReasonMessages));
                    }

                    message.AppendLine("");
                    foreach (var note in paymentReasonMessages)
                    {
                        message.AppendLine(note);
                    }
                }

                // The trimmed notes are split across two columns. For a length of 9000, Notes gets
                // characters 0–3999, NotesOne gets 4000–7999, and the last 1000 are not stored.
                // For a length of 4000, everything goes in Notes and NotesOne is empty. A length
                // of exactly 8000 takes the Substring(4000, 4000) path and fits both columns.
                var notesAnalyse = message.ToString().Trim().Length;

                var eclaimResponse = new eClaimsResponse()
                {
                    MessageId = predResponseData.MESSAGE_IDENTIFIER_ROOT,
                    DocumentType = "Pred",
                    ResponseDate = predResponseData.MESSAGE_TIMESTAMP_VALUE,
                    AcknowledgmentCode = predResponseData.ACKNOWLEDGMENT_CODE_VALUE,
                    RequestMessageId = requestData.MESSAGE_IDENTIFIER_ROOT,
                    ReportId = requestData.INVOICE_GROUPING_IDENTIFIERS_EXT,
                    PatientLastName = predResponseData.PATIENT.PATIENT_NAME_FAMILY,
                    PatientFirstName = predResponseData.PATIENT.PATIENT_NAME_GIVEN.PATIENT_NAME_GIVEN_VALUE,
                    PatientDateOfBirth = predResponseData.PATIENT.PATIENT_BIRTH_DATE_VALUE,
                    PatientPrefix = predResponseData.PATIENT.PATIENT_NAME_PREFIX,
                    PaymentDate = predResponseData.PAYMENT_INTENT_DATE_TIME.PAYMENT_INTENT_DATE_TIME_VALUE,
                    PaymentAmt = predResponseData.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE,
                    InvoiceType = predResponseData.PAYMENT_REASON.INVOICE_TYPE_CD,
                    AdjudicatedInvoiceStatus = adjudicationResults.Count == 0 ? "active" : predResponseData.PAYMENT_REASON.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE,
                    AdjudicationResultCode = adjudicationResultCode,
                    InsuranceCompanyId = predResponseData.PAYMENT_REASON.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_EXT,
                    InsuranceCompanyClaimId = adjInvIdentifierExtArr == null ? null : adjInvIdentifierExtArr[0],
                    InsuranceCompanyPolicy = predResponseData.PAYMENT_REASON.POLICY.POLICY_ID_EXT,
                    InsuranceCompanyPolicyType = predResponseData.PAYMENT_REASON.POLICY.POLICY_TYPE.POLICY_TYPE_VALUE,
                    InsuranceCompanyMemberId = policyId == null || policyId.Length < 2 ? null : policyId[1],
                    PolicyRelationshipToPolicyHolder = predResponseData.PAYMENT_REASON.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD,
                    PolicyPersonalRelationshipType = predResponseData.PAYMENT_REASON.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD,
                    PolicyHolderFirstName = predResponseData.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_GIVEN.POLICY_HOLDER_NAME_GIVEN_VALUE,
                    PolicyHolderLastName = predResponseData.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_FAMILY,
                    PolicyHolderDateOfBirth = predResponseData.PAYMENT_REASON.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_BIRTH_DATE.POLICY_HOLDER_BIRTH_DATE_VALUE,
                    AdjudicatedResultsIdentifierOID = predResponseData.PAYMENT_REASON.ADJUDICATED_RESULTS_IDENTIFIER_ROOT,
                    AdjudicatedResultsIdentifierEXT = predResponseData.PAYMENT_REASON.ADJUDICATED_RESULTS_IDENTIFIER_EXT,
                    Notes = notesAnalyse <= 4000 ? message.ToString().Trim() : message.ToString().Trim().Substring(0, 4000),
                    NotesOne = notesAnalyse > 4000 ? (notesAnalyse < 8000 ? message.ToString().Trim().Substring(4000) : message.ToString().Trim().Substring(4000, 4000)) : string.Empty,
                    TypeOfEOB = formType,
                    EventId = requestData.EVENT_IDENTIFIER_EXT
                };

                // DeliveryStatus is used as a key into ResponseStatuses. Whatever value was stored
                // in it above must therefore also be present as a key for the Status lookup to
                // succeed.
                var logEntry = new EClaimsLog
                {
                    Name = "Submit",
                    What = "Submission successful",
                    DocumentType = eclaimResponse.DocumentType,
                    InvoiceId = paperWork.ReportID,
                    EventId = requestData.EVENT_IDENTIFIER_EXT,
                    MessageId = requestData.MESSAGE_IDENTIFIER_ROOT,
                    When = DateTime.Now,
                    Who = userName,
                    Status = ResponseStatuses[paperWork.EClaimsPred.DeliveryStatus],
                    CPN = eclaimResponse.InsuranceCompanyClaimId
                };
                _eClaimDbContext.EClaimsLogs.Add(logEntry);

                _eClaimDbContext.eClaimsResponses.Add(eclaimResponse);
                // The first save runs before the child rows are built, because their ResponseId
                // comes from eclaimResponse.Id, which is only filled in once the response row is
                // inserted.
                _eClaimDbContext.SaveChanges();

                // save line items
                if (adjudicationResults.Count > 0)
                {
                    // Ordering by the first component's element identifier keeps ItemOrder
                    // ascending in insert order. Line items with no components have nothing to
                    // store here and are skipped.
                    foreach (var item in response.LineItems.Values.Where(item => item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Count > 0).OrderBy(item => item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT))
                    {
                        // ItemOrder takes part [1] of this split. The identifier must contain at
                        // least one '.', or indexing arrItem[1] fails and the child rows are not
                        // saved.
                        var arrItem = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT.Split('.');

                        var Note = GetPredItemNotes(item);

                        var adjudicationReasonCode = string.Empty;

                        // If several invoice-level codes carry a reason code, the last non-empty
                        // one is kept.
                        foreach (var adjudicationAndInformationCodes in item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Where(ra => !string.IsNullOrEmpty(ra.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD)))
                        {
                            adjudicationReasonCode = adjudicationAndInformationCodes.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD;
                        }

                        var payableAt = string.Empty;
                        var eligableAmt = string.Empty;
                        var deductable = string.Empty;
                        // All three values are overwritten per component, so when several
                        // components match, the last one's value is kept.
                        foreach (var component in item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT)
                        {
                            // An amount that does not parse leaves unitPrice at 0. This blocks the
                            // deductible below and makes the eligible amount show as zero
                            // currency.
                            var unitPrice = 0d;
                            if (double.TryParse(component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE, out double parsedUnitPrice))
                            {
                                unitPrice = parsedUnitPrice;
                            }

                            foreach (var code in component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Where(code => code.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD == "5.0.2"))
                            {
                                payableAt = code.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_DETAILS_CONTENT;
                            }

                            if (component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Any(code => code.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD == "7.2.1"))
                            {
                                // Formatted as currency with two decimals in the current culture.
                                // For example, an amount of "12.5" under an en-US culture becomes
                                // "$12.50".
                                eligableAmt = $"{unitPrice:C2}";
                            }

                            if (component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Any(code => code.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD == "3.2.3")
                                && unitPrice != 0)
                            {
                                // Stores the raw amount text rather than the parsed number, and
                                // only when that number is non-zero.
                                deductable = component.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE;
                            }
                        }

                        // When any invoice-level code has reason "3.3.1", SubmittedAmt is stored
                        // empty instead of the submitted line amount.
                        var adjudicationAndInformationCodeHasValue = item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Any(code => code.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CD == "3.3.1");
                        // Type, code, quantity, measure, price and result code all come from the
                        // first component only. Any further components affect only the payable,
                        // eligible and deductible values computed above.
                        var eClaimResponseItem = new eClaimsResponseItem()
                        {
                            ResponseId = eclaimResponse.Id,
                            ItemOrder = arrItem[1],
                            ItemType = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS,
                            ItemServiceCode = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD,
                            ItemQty = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_VALUE,
                            ItemMeasure = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_UNIT,
                            ItemPrice = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_AMOUNT,
                            EligibleAmt = eligableAmt,
                            Deductible = deductable,
                            PayableAt = payableAt,
                            PaidAmt = item.ADJUDICATED_INVOICE.PAID_AMOUNT_VALUE,
                            SubmittedAmt = adjudicationAndInformationCodeHasValue ? string.Empty :
                                item.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_ELEMENT_DETAILS.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE,
                            Note = Note,
                            AdjudicationResultCode = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_RESULT_CODE_CD,
                            AdjudicationReasonCode = adjudicationReasonCode
                        };
                        _eClaimDbContext.eClaimsResponseItems.Add(eClaimResponseItem);
                    }
                }

                // insert errors
                foreach (var error in predResponseData.ERRORS_OR_WARNINGS)
                {
                    // One error row per error or warning in the reply, linked to the response
                    // through the Id assigned by the first save.
                    var eClaimError = new eClaimsResponseError()
                    {
                        ResponseId = eclaimResponse.Id,
                        MessageType = error.MESSAGE_TYPE,
                        ResponseCode = error.RESPONSE_CODE_CD,
                        MessageDescription = error.MESSAGE_DESCRIPTION.MESSAGE_DESCRIPTION_CONTENT,
                        ReferencedMessageLocations = error.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT
                    };
                    _eClaimDbContext.eClaimsResponseErrors.Add(eClaimError);
                }

                foreach (var caused in predResponseData.CAUSED)
                {
                    // One row per caused issue, linked the same way as the error rows.
                    var eClaimCaused = new eClaimsResponseCaused()
                    {
                        ResponseId = eclaimResponse.Id,
                        IssueTypeCode = caused.ISSUE_TYPE_CD,
                        IssuePriority = caused.ISSUE_PRIORITY_CD,
                        IssueDetails = caused.ISSUE_DETAILS.ISSUE_DETAILS_CONTENT,
                        MessageIssueLocations = caused.MESSAGE_ISSUE_LOCATION.MESSAGE_ISSUE_LOCATION_CONTENT
                    };
                    _eClaimDbContext.eClaimsResponseCauseds.Add(eClaimCaused);
                }
                // Writes the line item, error and caused rows together. ISPARSED is set only after
                // this save returns, so it stays unset if either save throws.
                _eClaimDbContext.SaveChanges();

                // mark as processed
                predResponseData.ISPARSED = true;
            }
        }

    }
}
