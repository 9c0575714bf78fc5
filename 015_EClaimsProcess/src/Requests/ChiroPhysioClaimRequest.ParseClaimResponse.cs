/*
 * Turns one adjudication response for a chiro or physio claim into database records through a
 * single UniversalCPR context. It looks up the invoice named by the original request and sets its
 * status, dates, message ids and delivery status. It then builds notes and an eClaimsResponse
 * header, may add an automatic payment with its log entry, and saves once so the header has its
 * Id. A second pass writes one row per line item, payment splits per line, and error and issue
 * rows, then saves again. The response is marked parsed only after both saves succeed.
 */
using EClaimsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EClaimsLib.Model;
using NLog;
using Veldenia.Models;
using System.Data.SqlClient;

namespace EClaimsProcess.Requests
{
    internal partial class ChiroPhysioClaimRequest
    {
        /// <summary>
        /// Callers pass isRestoreResponse as true when replaying a stored response. The original
        /// send date and request message id are then kept, and the log entries read "Restore"
        /// instead of "Submit". requestData is cast to DispatchData throughout, so any other
        /// RequestData subtype throws InvalidCastException at its first use.
        /// </summary>
        private void ParseChiroPhysioResponse(ResultChiroPhysio response, RequestData requestData, bool isRestoreResponse = false)
        {
            // Everything below reads from res, so the method relies on response.RD holding a
            // ResponseData.
            var res = response.RD as ResponseData;
            // Splits the policy holder identifier extension on dots, or leaves it null when empty.
            // Only segment 1 is used later, as InsuranceCompanyMemberId, so "A.B.C" gives "B"
            // while "A" alone gives null.
            string[] policyIdArr = string.IsNullOrEmpty(res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT) ? null : res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_IDENTIFIER.POLICY_HOLDER_IDENTIFIER_EXT.Split('.');
            // Only segment 0 of this split is used. It becomes InsuranceCompanyClaimId and the CPN
            // of the submit log, so "X.Y" gives "X", and an empty extension gives null in both
            // places.
            string[] adjInvIdentifierExtArr = string.IsNullOrEmpty(res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_EXT) ? null : res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_EXT.Split('.');
            // One context is used for the whole method. Entities added before the first
            // SaveChanges are committed together, and those added after are committed by the
            // second SaveChanges.
            using (var ctx = new UniversalCPR(this.connectionString))
            {
                // The grouping identifier is parsed as a double key for Find, so a non-numeric
                // value throws FormatException before anything is changed. Find returns null when
                // no invoice has that key, and the next line then fails.
                var invoiceGeneralInfo = ctx.InvoceGeneralInfoes.Find(double.Parse(((DispatchData)requestData).INVOICE_GROUPING_IDENTIFIERS_EXT));

                // Set to 1 whatever the adjudication outcome turns out to be.
                invoiceGeneralInfo.InvoiceStatus = (short)1;

                //INVOICE SENT DATE
                if (!isRestoreResponse)
                {
                    // Only on a first submission, so a restore keeps the original sent date and
                    // request message id. The short parse is reduced to its date part, and ?. lets
                    // an unparsable timestamp give null instead of throwing.
                    invoiceGeneralInfo.InvoiceSentDate = DateFromStringShort(((DispatchData)requestData).MESSAGE_TIMESTAMP_VALUE)?.Date;
                    invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.MessageId = ((DispatchData)requestData).MESSAGE_IDENTIFIER_ROOT;
                    invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.InvoiceSentDate = DateFromStringLong(((DispatchData)requestData).MESSAGE_TIMESTAMP_VALUE);
                }

                // Reply ids and dates are overwritten on both submit and restore, so the latest
                // processed response wins.
                invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.ResponseMessageId = res.MESSAGE_IDENTIFIER_ROOT;
                invoiceGeneralInfo.InvoiceReplyDate = DateFromStringShort(res.MESSAGE_TIMESTAMP_VALUE);
                invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.InvoiceReplyDate = DateFromStringLong(res.MESSAGE_TIMESTAMP_VALUE);

                // Stays empty when no required action exists. Otherwise the loop leaves the form
                // code of the last REQUIRED_ACTION across all invoice-level codes, and earlier
                // ones are overwritten.
                string typeOfEOB = string.Empty;
                foreach (REQUIRED_ACTION requiredActionResponse in res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES
                                                               .SelectMany(adjudicationAndInformationCodes => adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.REQUIRED_ACTION))
                {
                    typeOfEOB = requiredActionResponse.TO_BE_SPECIFIED_ON.FORM_TYPE.FORM_CODE_VALUE;
                }

                // "active" is compared case-insensitively. A match, or a typeOfEOB found in
                // AckList, counts as delivered, and in that branch ApprovedAmt is left as it was.
                if (string.Equals(res.PAYMENT_REASON.ADJUDICATED_INVOICE.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE, "active", StringComparison.CurrentCultureIgnoreCase)
                    || AckList.Contains(typeOfEOB))
                {
                    // The value stored here is later used again as a key into ResponseStatuses
                    // when the submit log is built. The same holds for "AA", "AS" and "AR" below.
                    invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus = ResponseStatuses["Successfully Delivered"];
                }
                else
                {
                    // An amount that cannot be parsed clears ApprovedAmt to null and does not
                    // leave the previous value.
                    invoiceGeneralInfo.ApprovedAmt = double.TryParse(res.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE, out double approvedAmt) ? approvedAmt : (double?)null;

                    // Only "AA" and "AS" are copied as they are. Every other code, and a null
                    // code, becomes "AR".
                    switch (res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_RESULT_CODE_CD)
                    {
                        case "AA":
                            invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus = "AA";
                            break;
                        case "AS":
                            invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus = "AS";
                            break;
                        default:
                            invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus = "AR";
                            break;
                    }
                }

                // notesList holds each distinct item note already written, so identical notes from
                // different lines appear once. notesBuilder collects the text that is split into
                // Notes and NotesOne.
                var notesBuilder = new StringBuilder();
                var notesList = new List<string>();
                int notesCounter = 0;
                List<string> itemNotesList;

                // The items are sorted by the identifier string, not a number, so with the default
                // string comparer "10" sorts before "2". The second pass below uses the same
                // ordering.
                foreach (var item in response.LineItems.Values.OrderBy(i => i.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_EXT))
                {
                    itemNotesList = new List<string>();
                    // The counter is increased before use, so the first item gets the prefix "1)
                    // ". It advances for every item, even when that item's note is dropped, so the
                    // visible numbering can skip, for example "1)" then "3)".
                    itemNotesList.AddRange(GetNotes($"{++notesCounter}) ", itemNotesList));

                    // The claim-level text for the item goes right after the number prefix, and
                    // only when it is non-empty.
                    var claimItemNotes = GetClaimItemNotes(item);
                    if (!string.IsNullOrEmpty(claimItemNotes))
                    {
                        itemNotesList.Add(claimItemNotes);
                    }

                    string note;
                    // Element-level codes are read before item-level codes. Within each code,
                    // reason content is read before information content, and that order is the
                    // word order of the final note.
                    if (item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Count > 0)
                    {
                        foreach (var invoiceElement in item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT)
                        {
                            foreach (var adjudicationAndInformationCodes in invoiceElement.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES)
                            {
                                itemNotesList.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT, itemNotesList));
                                itemNotesList.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT, itemNotesList));
                            }
                        }
                    }

                    if (item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
                    {
                        foreach (var adjudicationAndInformationCodes in item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES)
                        {
                            itemNotesList.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT, itemNotesList));
                            itemNotesList.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT, itemNotesList));
                        }
                    }

                    // The fragments are joined with single spaces into one line per item.
                    note = string.Join(" ", itemNotesList);
                    // A note that trims to just its own prefix, such as "3) " giving "3)", carries
                    // no text and is skipped. So is a note identical to one already written.
                    if (!notesList.Contains(note) && note.Trim() != $"{notesCounter})")
                    {
                        notesList.Add(note);
                        // An empty join is still recorded in notesList, but it adds no blank line
                        // to the text.
                        if (!string.IsNullOrEmpty(note))
                        {
                            notesBuilder.AppendLine(note);
                        }
                    }
                }

                // A blank line separates the numbered item notes from the invoice-level notes. It
                // is added only when at least one item note was written.
                if (!string.IsNullOrEmpty(notesBuilder.ToString()))
                {
                    notesBuilder.AppendLine();
                }

                // The list is reused for invoice-level notes. Unlike item notes, these are written
                // one per line and are not checked against notesList.
                itemNotesList = new List<string>();

                if (res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Count > 0)
                {
                    foreach (var adjudicationAndInformationCodes in res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES)
                    {
                        itemNotesList.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CONTENT, itemNotesList));
                        itemNotesList.AddRange(GetNotes(adjudicationAndInformationCodes.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT, itemNotesList));
                    }

                    foreach (var notesLine in itemNotesList)
                    {
                        notesBuilder.AppendLine(notesLine);
                    }
                }

                // The length is measured on the trimmed text and decides the split below. With
                // 5000 characters, Notes gets the first 4000 and NotesOne the rest. With 9000,
                // NotesOne gets characters 4000 to 7999 and the last 1000 are not stored.
                int notesLength = notesBuilder.ToString().Trim().Length;

                // The payee type and address come from the organization when it has a name,
                // otherwise from the person. The payee names and organization name are copied from
                // both branches unconditionally. Amounts and dates are stored as the raw response
                // strings.
                var eClaimsResponse = new eClaimsResponse
                {
                    MessageId = res.MESSAGE_IDENTIFIER_ROOT,
                    DocumentType = "Invoice",
                    ResponseDate = res.MESSAGE_TIMESTAMP_VALUE,
                    AcknowledgmentCode = res.ACKNOWLEDGMENT_CODE_VALUE,
                    RequestMessageId = ((DispatchData)requestData).MESSAGE_IDENTIFIER_ROOT,
                    InvoiceId = ((DispatchData)requestData).INVOICE_GROUPING_IDENTIFIERS_EXT,

                    PatientLastName = res.PATIENT.PATIENT_NAME_FAMILY,
                    PatientFirstName = res.PATIENT.PATIENT_NAME_GIVEN.PATIENT_NAME_GIVEN_VALUE,
                    PatientDateOfBirth = res.PATIENT.PATIENT_BIRTH_DATE_VALUE,
                    PatientPrefix = res.PATIENT.PATIENT_NAME_PREFIX,

                    PaymentDate = res.PAYMENT_INTENT_DATE_TIME.PAYMENT_INTENT_DATE_TIME_VALUE,
                    PaymentAmt = res.TOTAL_INTENT_PAYMENT_AMOUNT.TOTAL_INTENT_PAYMENT_AMOUNT_VALUE,

                    PayeeType = string.IsNullOrEmpty(res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT)
                                ? res.PAYEE_IDENTIFICATION.PAYEE_PERSON.RELATIONSHIP_CODE
                                : res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.RELATIONSHIP_CODE,
                    PayeeFirstName = res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_GIVEN.PAYEE_NAME_GIVEN_VALUE,
                    PayeeLastName = res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_FAMILY,
                    PayeePrefix = res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_NAME_PREFIX,
                    PayeeOrganization = res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT,
                    PayeeStreet = string.IsNullOrEmpty(res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT)
                                  ? res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_STREET
                                  : res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_STREET,
                    PayeeCity = string.IsNullOrEmpty(res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT)
                                  ? res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_CITY
                                  : res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_CITY,
                    PayeeState = string.IsNullOrEmpty(res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT)
                                  ? res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_STATE
                                  : res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_STATE,
                    PayeePostalCode = string.IsNullOrEmpty(res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT)
                                  ? res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_POSTAL_CODE
                                  : res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_POSTAL_CODE,
                    PayeeCountry = string.IsNullOrEmpty(res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_NAME_CONTENT)
                                  ? res.PAYEE_IDENTIFICATION.PAYEE_PERSON.PAYEE_ADDRESS.PAYEE_ADDRESS_COUNTRY
                                  : res.PAYEE_IDENTIFICATION.PAYEE_ORGANIZATION.PAYEE_ORGANIZATION_ADDRESS.PAYEE_ORGANIZATION_ADDRESS_COUNTRY,

                    PayorName = res.PAYOR_ORGANIZATION.PAYOR_IDENTIFIER.PAYOR_IDENTIFIER_EXT,
                    InvoiceType = res.PAYMENT_REASON.ADJUDICATED_INVOICE.INVOICE_TYPE_CD,
                    AdjudicatedInvoiceStatus = res.PAYMENT_REASON.ADJUDICATED_INVOICE.STATUS_OF_THE_ADJUDICATED_INVOICE_VALUE,
                    AdjudicationResultCode = res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATION_RESULT_CODE_CD,
                    InsuranceCompanyId = res.PAYMENT_REASON.ADJUDICATED_INVOICE.ADJUDICATOR.CARRIER.ADJUDICATOR_INSURANCE_CARRIER_ID_EXT,
                    InsuranceCompanyClaimId = adjInvIdentifierExtArr == null ? null : adjInvIdentifierExtArr[0],
                    InsuranceCompanyPolicy = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_ID_EXT,
                    InsuranceCompanyPolicyType = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_TYPE.POLICY_TYPE_VALUE,
                    InsuranceCompanyMemberId = policyIdArr == null || policyIdArr.Length < 2 ? null : policyIdArr[1],

                    PolicyRelationshipToPolicyHolder = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.RELATIONSHIP_TO_POLICY_HOLDER_CD,
                    PolicyPersonalRelationshipType = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.PERSONAL_RELATIONSHIP.PERSONAL_RELATIONSHIP_TYPE_CD,
                    PolicyHolderFirstName = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_GIVEN.POLICY_HOLDER_NAME_GIVEN_VALUE,
                    PolicyHolderLastName = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_NAME_FAMILY,
                    PolicyHolderDateOfBirth = res.PAYMENT_REASON.ADJUDICATED_INVOICE.POLICY.POLICY_HOLDER_IDENTIFICATION.POLICY_HOLDER_PERSON.POLICY_HOLDER_BIRTH_DATE.POLICY_HOLDER_BIRTH_DATE_VALUE,
                    Notes = notesLength <= 4000 ? notesBuilder.ToString() : notesBuilder.ToString().Substring(0, 4000),
                    NotesOne = notesLength > 4000 ? (notesLength < 8000 ? notesBuilder.ToString().Substring(4000) : notesBuilder.ToString().Substring(4000, 4000)) : string.Empty,
                    TypeOfEOB = typeOfEOB,
                    EventId = ((DispatchData)requestData).EVENT_IDENTIFIER_EXT
                };

                // Automatic distribution is off unless this module has logged distribution
                // settings. When it has, the flag comes from its log row with the highest Id.
                var isAutoPaymentDistribution = false;
                var moduleLogs = ctx.PaymentDistributionLogs.Where(item => item.ModuleName == eClaimsModuleName);
                if (moduleLogs.Any())
                {
                    isAutoPaymentDistribution = ctx.PaymentDistributionLogs.Find(moduleLogs.Max(lastItem => lastItem.Id)).IsAutoPaymentDistribution;
                }
                // payment stays null unless the conditions below hold. Later steps test it to
                // decide whether to write the payment log and the per-line distributions.
                PaymentInfo payment = null;
                // An unparsable or missing amount leaves amt at 0, which skips the payment. A
                // payment is created only for a nonzero amount with automatic distribution on,
                // when the payee type differs from PolicyHolder.
                double.TryParse(eClaimsResponse.PaymentAmt, out double amt);
                if (amt != 0 && isAutoPaymentDistribution && !eClaimsResponse.PayeeType.Equals(PolicyHolder))
                {
                    // The method marked as the eClaims default is preferred. Failing that, a
                    // method named AutoPaymentMethod is promoted to default, or a new default
                    // method is created. In each case the next call finds it on the first query.
                    var paymentMethod = ctx.PaymentMethods.FirstOrDefault(item => item.IseClaimDefault);
                    if (paymentMethod == null)
                    {
                        paymentMethod = ctx.PaymentMethods.FirstOrDefault(item => item.PaymentMethod1 == AutoPaymentMethod);
                        if (paymentMethod == null)
                        {
                            paymentMethod = new PaymentMethod
                            {
                                PaymentMethod1 = AutoPaymentMethod,
                                Status = 1,
                                Description = AutoPaymentMethod,
                                IseClaimDefault = true
                            };
                            // The new method is saved together with the payment at the first
                            // SaveChanges.
                            ctx.PaymentMethods.Add(paymentMethod);
                        }
                        else
                        {
                            paymentMethod.IseClaimDefault = true;
                        }
                    }

                    // PaymentID is one above the highest stored id, so a table whose maximum is
                    // 120 gives 121. The date comes from the long parse of the response timestamp,
                    // and the memo repeats the method name.
                    payment = new PaymentInfo
                    {
                        PaymentID = ctx.PaymentInfoes.Max(item => item.PaymentID) + 1,
                        Client_Case = invoiceGeneralInfo.Client_Case,
                        PmtType = invoiceGeneralInfo.InvoiceType,
                        PmtDate = DateFromStringLong(res.MESSAGE_TIMESTAMP_VALUE),
                        PmtAmount = amt,
                        PmtMethod = paymentMethod.PaymentMethod1,
                        PmtMemo = paymentMethod.PaymentMethod1,
                        OhipRemittanceFileName = "Unknown",
                        OhipAccountingNumber = "0",
                        IsAutoPaymentDistribution = true,
                        ModuleName = eClaimsModuleName,
                        RecordCreationDate = DateTime.Now,
                        UserName = PaymentUserName,
                        ComputerName = Environment.MachineName
                    };
                    ctx.PaymentInfoes.Add(payment);

                    // Links the invoice to the new payment for the whole parsed amount. The
                    // per-line splits are added after the line items are read.
                    var paidInvoice = new PaidInvoiceRelation
                    {
                        InvoceGeneralInfo = invoiceGeneralInfo,
                        PaymentInfo = payment,
                        PaidAmount = amt,
                    };

                    ctx.PaidInvoiceRelations.Add(paidInvoice);
                }

                // The entry's Status is taken by looking up the delivery status in
                // ResponseStatuses. The log's EventId and MessageId come from the request, not the
                // response.
                var log = new EClaimsLog
                {
                    What = isRestoreResponse ? "Restore successful" : "Submission successful",
                    Name = isRestoreResponse ? "Restore" : "Submit",
                    DocumentType = eClaimsResponse.DocumentType,
                    InvoiceId = invoiceGeneralInfo.InvoiceID,
                    EventId = ((DispatchData)requestData).EVENT_IDENTIFIER_EXT,
                    MessageId = ((DispatchData)requestData).MESSAGE_IDENTIFIER_ROOT,
                    When = DateTime.Now,
                    Who = userName,
                    Status = ResponseStatuses[invoiceGeneralInfo.EHCInvoice.EClaimsEHCInvoice.DeliveryStatus],
                    CPN = eClaimsResponse.InsuranceCompanyClaimId
                };

                ctx.EClaimsLogs.Add(log);

                if (payment != null)
                {
                    // The time is one second after the submit entry, so ordering by When places
                    // the payment entry after it. The payment id and currency-formatted amount are
                    // stored in ErrorDescription.
                    var logPayment = new EClaimsLog
                    {
                        What = "Payment delivered",
                        Name = "Payment",
                        InvoiceId = invoiceGeneralInfo.InvoiceID,
                        DocumentType = eClaimsResponse.DocumentType,
                        When = DateTime.Now.AddSeconds(1),
                        Who = PaymentUserName,
                        ErrorDescription = string.Format("PaymentId: {0}, Amt: {1:C2}", payment.PaymentID, payment.PmtAmount)
                    };
                    ctx.EClaimsLogs.Add(logPayment);
                }

                ctx.eClaimsResponses.Add(eClaimsResponse);
                // The item, error and caused rows below copy eClaimsResponse.Id into ResponseId.
                // The header is therefore saved first, and this save also commits the invoice
                // changes, payment, relation and logs.
                ctx.SaveChanges();

                // This pass writes one response item per line that has at least one component
                // element. Lines without elements still added notes above but get no row here.
                foreach (var item in response.LineItems.Values.OrderBy(i => i.ADJUDICATED_INVOICE.ADJUDICATED_RESULTS_IDENTIFIER_EXT))
                {
                    if (item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT.Count == 0)
                    {
                        continue;
                    }
                    itemNotesList = new List<string>();

                    // Segment 1 of the first element's identifier becomes ItemOrder, so "X.3"
                    // gives "3". That value is later matched against invoice item details to place
                    // the paid amount.
                    var idArr = string.IsNullOrEmpty(item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT)
                                ? new String[0]
                                : item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_ELEMENT_IDENTIFIER_EXT.Split('.');

                    // Unlike the notes text, the item row keeps only the claim-level note and none
                    // of the adjudication code contents.
                    var note = GetClaimItemNotes(item);

                    // When several item-level codes carry a reason code, the last non-empty one is
                    // stored.
                    var adjudicationResultCode = string.Empty;
                    foreach (var adjudicationAndInformationCodes in item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES
                                                                               .Where(ra => !string.IsNullOrEmpty(ra.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD)))
                    {
                        adjudicationResultCode = adjudicationAndInformationCodes.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD;
                    }

                    // These three values are shared across every component element of the item. A
                    // later element that matches overwrites what an earlier one set, and when
                    // nothing matches they stay empty.
                    string eligibleAmtS = string.Empty;
                    string payableAt = string.Empty;
                    string deductible = string.Empty;

                    foreach (var adjItem in item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT)
                    {
                        // An unparsable element amount counts as 0. That affects the formatted
                        // eligible amount and blocks the deductible test below.
                        var eligibleAmt = 0d;
                        if (double.TryParse(adjItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE, out double eligibleAmtVal))
                        {
                            eligibleAmt = eligibleAmtVal;
                        }

                        foreach (var code in adjItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Where(code => code.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CODE_CD == "5.0.2"))
                        {
                            payableAt = code.ADJUDICATION_RESULTS_INFORMATION.ADJUDICATION_INFORMATION_CONTENT;
                        }

                        if (adjItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Any(code => code.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD == "7.2.1"))
                        {
                            // Formatted as currency with two decimals in the current culture, so
                            // 45.5 becomes "$45.50" under an en-US culture.
                            eligibleAmtS = string.Format("{0:C2}", eligibleAmt);
                        }

                        if (adjItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATION_AND_INFORMATION_CODES.Any(code => code.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD == "3.2.3") && eligibleAmt != 0)
                        {
                            // Stored as the raw amount string, not reformatted, and only when its
                            // parsed value is nonzero.
                            deductible = adjItem.ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_INVOICE_LINE_AMOUNT_VALUE;
                        }
                    }

                    var submittedAmt = false;
                    // When any item-level code has reason "3.3.1", SubmittedAmt is stored as empty
                    // instead of the submitted line amount.
                    if (item.ADJUDICATED_INVOICE.ADJUDICATION_AND_INFORMATION_CODES.Any(code => code.ADJUDICATION_RESULT_REASON.ADJUDICATION_REASON_CODE_CD == "3.3.1"))
                    {
                        submittedAmt = true;
                    }

                    var productServiceCode = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD_SYS;
                    // Limits ItemType to its first 50 characters, so a 60-character code keeps 50.
                    // The ?. on the next use keeps a null code as null.
                    var maxProductServiceCode = productServiceCode == null ? 0 : (productServiceCode.Length > 50 ? 50 : productServiceCode.Length);

                    var itemLogged = new eClaimsResponseItem
                    {
                        ResponseId = eClaimsResponse.Id,
                        ItemOrder = idArr.Length > 1 ? idArr[1] : string.Empty,
                        ItemType = productServiceCode?.Substring(0, maxProductServiceCode),
                        ItemServiceCode = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_PRODUCT_SERVICE_CODE_CD,
                        ItemQty = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_VALUE,
                        ItemMeasure = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_QUANTITY_UNIT,
                        ItemPrice = item.ADJUDICATED_INVOICE.COMPONENT_INVOICE_ELEMENT[0].ADJUDICATED_INVOICE_ELEMENT_LINE_ITEM.ADJUDICATED_UNIT_PRICE_AMOUNT,
                        EligibleAmt = eligibleAmtS,
                        Deductible = deductible,
                        PayableAt = payableAt,
                        PaidAmt = item.ADJUDICATED_INVOICE.PAID_AMOUNT_VALUE,
                        SubmittedAmt = submittedAmt ? string.Empty : item.ADJUDICATED_INVOICE.SUBMITTED_INVOICE_ELEMENT_REFERENCE.SUBMITTED_INVOICE_LINE_AMOUNT_VALUE,
                        Note = note,
                        AdjudicationReasonCode = adjudicationResultCode
                    };
                    // Like the rows added after it, this is saved only by the final SaveChanges.
                    ctx.eClaimsResponseItems.Add(itemLogged);

                    // A split row is written only when ItemOrder is an integer, the loaded Invoice
                    // has a detail with that order, a payment was created above, and the line's
                    // paid amount parses. Lines failing any test get no share of the payment.
                    if (int.TryParse(itemLogged.ItemOrder, out int itemOrder))
                    {
                        var invoiceItemDetail = Invoice.InvoiceItemDetails.FirstOrDefault(itemDetail => itemDetail.ItemOrder == itemOrder);
                        if (payment != null && invoiceItemDetail != null)
                        {
                            if (double.TryParse(itemLogged.PaidAmt, out double paidAmt))
                            {
                                var invoiceItemDistributePayment = new InvoiceItemDistributePayment()
                                {
                                    InvoiceID = invoiceGeneralInfo.InvoiceID,
                                    PaymentID = payment.PaymentID,
                                    PaidAmt = paidAmt,
                                    RecordID = invoiceItemDetail.RecordID
                                };
                                ctx.InvoiceItemDistributePayments.Add(invoiceItemDistributePayment);
                            }
                        }
                    }
                }

                // Each error or warning in the response becomes its own row tied to the saved
                // header.
                foreach (var error in res.ERRORS_OR_WARNINGS)
                {
                    var errorToLog = new eClaimsResponseError
                    {
                        ResponseId = eClaimsResponse.Id,
                        MessageType = error.MESSAGE_TYPE,
                        ResponseCode = error.RESPONSE_CODE_CD,
                        MessageDescription = error.MESSAGE_DESCRIPTION.MESSAGE_DESCRIPTION_CONTENT,
                        ReferencedMessageLocations = error.REFERENCED_MESSAGE_LOCATIONS.REFERENCED_MESSAGE_LOCATIONS_CONTENT
                    };

                    ctx.eClaimsResponseErrors.Add(errorToLog);
                }

                // Each caused issue is likewise stored against the same response Id.
                foreach (var issue in res.CAUSED)
                {
                    var causedToLog = new eClaimsResponseCaused
                    {
                        ResponseId = eClaimsResponse.Id,
                        IssueTypeCode = issue.ISSUE_TYPE_CD,
                        IssuePriority = issue.ISSUE_PRIORITY_CD,
                        IssueDetails = issue.ISSUE_DETAILS.ISSUE_DETAILS_CONTENT,
                        MessageIssueLocations = issue.MESSAGE_ISSUE_LOCATION.MESSAGE_ISSUE_LOCATION_CONTENT
                    };

                    ctx.eClaimsResponseCauseds.Add(causedToLog);
                }
                // This save commits the items, payment splits, errors and issues. The header and
                // payment committed by the first save stay stored even if this one throws.
                ctx.SaveChanges();

                // This is reached only when both saves succeed, so a response that threw part way
                // is not flagged as parsed.
                res.ISPARSED = true;
            }
        }
    }
}
