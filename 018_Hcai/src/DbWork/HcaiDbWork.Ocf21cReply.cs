/*
 * Records an insurer adjuster's reply to an OCF-21C invoice in the local database, and can undo
 * that record. UpdateOcf21CReply turns the reply's document status into one of three labels. It
 * then copies the insurer totals, other-insurance amounts, tax and interest lines, and
 * per-line-item results onto the invoice header, its MVA invoice row and matching invoice item
 * details. ResetOcf21CAdj nulls those same adjuster fields and sets the status from whether an
 * HCAI number is kept. Both methods find the header and MVA rows by one invoice id, return false
 * with nothing saved if either is missing, and finish with a single SaveChanges on the shared
 * DbContext.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Controls;

using Pelterel.HcaiPms.Client.Models.AR;
using Pelterel.HcaiPms.Client.Models.Answer;
using Pelterel.HcaiPms.Client.Enums;
using Hcai.Models;

using Veldenia.Models;

using Client.Base.Models;

using Stimulsoft.Report;

using GeneralLogInfrastructure;

using Microsoft.Win32;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        /// <summary>
        /// Returns true after saving, and false if the invoice header or MVA row for the item's
        /// OCFID is missing. It throws before any lookup or change when the adjuster response date
        /// is absent.
        /// </summary>
        private bool UpdateOcf21CReply(HcaiTableLineItem ocfItem, ArOCF21c reply)
        {
            // OCFID is used as the InvoiceID in every lookup below, for the header, the MVA row
            // and the item details.
            var docId = ocfItem.OCFID;

            DateTime datReply;
            // Throwing here happens before any entity is touched, so a reply without a response
            // date leaves the database unchanged.
            if (reply.Adjuster_Response_Date == null)
            {
                throw new Exception(
                    "Empty Adjuster_Response_Date for " + reply.HCAI_Document_Number + "!");
            }
            else
            {
                datReply = (DateTime)reply.Adjuster_Response_Date;
                datReply.ToString("T");
            }
            // Cleared only for the Not Approved case. When false, every approved amount below is
            // written as 0, but reason codes and explanations are still copied.
            bool submissionAccepted = true;

            string replyStatus;
            // Matching ignores case, and "responded" is treated the same as "approved". Any other
            // text falls to Not Approved. For example, "Denied" gives Not Approved with zero
            // amounts. Document_Status must not be null, because ToLower is called on it.
            if (reply.Document_Status.ToLower() == "approved" ||
                reply.Document_Status.ToLower() == "responded")
            {
                replyStatus = "Approved";
            }
            else if (reply.Document_Status.ToLower() == "partially approved")
            {
                replyStatus = "Partially Approved";
            }
            else
            {
                replyStatus = "Not Approved";
                submissionAccepted = false;
            }

            var invoice = DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);
            var mva = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);
            // Both rows are required. The early return comes before any assignment, so a missing
            // MVA row leaves the header unmodified as well.
            if (invoice == null || mva == null)
            {
                return false;
            }

            // Status 1 is set whatever the reply status was. ResetOcf21CAdj uses 1 when an HCAI
            // number is kept and 0 when it is not.
            invoice.InvoiceStatus = 1;
            invoice.InvoiceReplyDate = datReply;
            invoice.RepliedAs = replyStatus;

            // Holds the same figure written to mva.AutoInsurerTotalApproved further down.
            invoice.ApprovedAmt =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.AutoInsurerTotal_Approved : 0;
            // if attachment not sent right now, need resend later
            if (invoice.InvoiceSentDate == null)
            {
                // Only a missing sent date is filled, and an existing one is never overwritten.
                // Taking .Date drops the time of day from the submission timestamp.
                invoice.InvoiceSentDate = reply.Submission_Date.Date;
            }

            // The six other-insurance blocks (MOH, Insurer1, Insurer2 and their debit
            // counterparts) follow one pattern. The line cost is gated by submissionAccepted, and
            // the three reason fields are copied unconditionally. For example, a Not Approved
            // reply with an MOH line cost of 120 stores 0 but keeps the MOH reason code.
            mva.HCAIDocumentNumber = reply.HCAI_Document_Number;
            mva.MOHTotalApprovedLineCost =
                submissionAccepted ? (double) reply.OtherInsuranceAmountsOCF21C.MOH.LineCost : 0;
            mva.MOHTotalApprovedReasonCode =
                reply.OtherInsuranceAmountsOCF21C.MOH.Reason.ReasonCode;
            mva.MOHTotalApprovedReasonCodeDesc =
                reply.OtherInsuranceAmountsOCF21C.MOH.Reason.ReasonCodeDesc;
            mva.MOHTotalApprovedReasonCodeDescOther =
                reply.OtherInsuranceAmountsOCF21C.MOH.Reason.OtherReasonCodeDesc;
            mva.EHC1TotalApprovedLineCost =
                submissionAccepted ? (double) reply.OtherInsuranceAmountsOCF21C.Insurer1.LineCost : 0;
            mva.EHC1TotalApprovedReasonCode =
                reply.OtherInsuranceAmountsOCF21C.Insurer1.Reason.ReasonCode;
            mva.EHC1TotalApprovedReasonCodeDesc =
                reply.OtherInsuranceAmountsOCF21C.Insurer1.Reason.ReasonCodeDesc;
            mva.EHC1TotalApprovedReasonCodeDescOther =
                reply.OtherInsuranceAmountsOCF21C.Insurer1.Reason.OtherReasonCodeDesc;
            mva.EHC2TotalApprovedLineCost =
                submissionAccepted ? (double) reply.OtherInsuranceAmountsOCF21C.Insurer2.LineCost : 0;
            mva.EHC2TotalApprovedReasonCode =
                reply.OtherInsuranceAmountsOCF21C.Insurer2.Reason.ReasonCode;
            mva.EHC2TotalApprovedReasonCodeDesc =
                reply.OtherInsuranceAmountsOCF21C.Insurer2.Reason.ReasonCodeDesc;
            mva.EHC2TotalApprovedReasonCodeDescOther =
                reply.OtherInsuranceAmountsOCF21C.Insurer2.Reason.OtherReasonCodeDesc;

            // The debit blocks mirror the credit blocks above, field for field, in the _Debit
            // columns.
            mva.MOHTotalApprovedLineCost_Debit =
                submissionAccepted ? (double) reply.OtherInsuranceAmountsOCF21C.MOHDebits.LineCost : 0;
            mva.MOHTotalApprovedReasonCode_Debit =
                reply.OtherInsuranceAmountsOCF21C.MOHDebits.Reason.ReasonCode;
            mva.MOHTotalApprovedReasonCodeDesc_Debit =
                reply.OtherInsuranceAmountsOCF21C.MOHDebits.Reason.ReasonCodeDesc;
            mva.MOHTotalApprovedReasonCodeDescOther_Debit =
                reply.OtherInsuranceAmountsOCF21C.MOHDebits.Reason.OtherReasonCodeDesc;
            mva.EHC1TotalApprovedLineCost_Debit =
                submissionAccepted ? (double) reply.OtherInsuranceAmountsOCF21C.Insurer1Debits.LineCost : 0;
            mva.EHC1TotalApprovedReasonCode_Debit =
                reply.OtherInsuranceAmountsOCF21C.Insurer1Debits.Reason.ReasonCode;
            mva.EHC1TotalApprovedReasonCodeDesc_Debit =
                reply.OtherInsuranceAmountsOCF21C.Insurer1Debits.Reason.ReasonCodeDesc;
            mva.EHC1TotalApprovedReasonCodeDescOther_Debit =
                reply.OtherInsuranceAmountsOCF21C.Insurer1Debits.Reason.OtherReasonCodeDesc;
            mva.EHC2TotalApprovedLineCost_Debit =
                submissionAccepted ? (double) reply.OtherInsuranceAmountsOCF21C.Insurer2Debits.LineCost : 0;
            mva.EHC2TotalApprovedReasonCode_Debit =
                reply.OtherInsuranceAmountsOCF21C.Insurer2Debits.Reason.ReasonCode;
            mva.EHC2TotalApprovedReasonCodeDesc_Debit =
                reply.OtherInsuranceAmountsOCF21C.Insurer2Debits.Reason.ReasonCodeDesc;
            mva.EHC2TotalApprovedReasonCodeDescOther_Debit =
                reply.OtherInsuranceAmountsOCF21C.Insurer2Debits.Reason.OtherReasonCodeDesc;

            // Insurer totals, GST, PST, subtotal and interest follow the same rule: amounts become
            // 0 on a non-accepted reply, and reason fields are always copied.
            mva.InsurerTotalMOHApproved =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.MOH_Approved : 0;
            mva.InsurerTotalEHC12Approved =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.OtherInsurers_Approved : 0;
            mva.AutoInsurerTotalApproved =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.AutoInsurerTotal_Approved : 0;
            mva.GSTApprovedLineCost =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.GST.LineCost : 0;
            mva.GSTApprovedReasonCode = reply.InsurerTotalsOCF21C.GST.Reason.ReasonCode;
            mva.GSTApprovedReasonCodeDesc =
                reply.InsurerTotalsOCF21C.GST.Reason.ReasonCodeDesc;
            mva.GSTApprovedReasonCodeDescOther =
                reply.InsurerTotalsOCF21C.GST.Reason.OtherReasonCodeDesc;
            mva.PSTApprovedLineCost =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.PST.LineCost : 0;
            mva.PSTApprovedReasonCode = reply.InsurerTotalsOCF21C.PST.Reason.ReasonCode;
            mva.PSTApprovedReasonCodeDesc =
                reply.InsurerTotalsOCF21C.PST.Reason.ReasonCodeDesc;
            mva.PSTApprovedReasonCodeDescOther =
                reply.InsurerTotalsOCF21C.PST.Reason.OtherReasonCodeDesc;
            mva.SubtotalGSApproved =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.SubTotal_Approved : 0;
            mva.TotalInteresedApproved =
                submissionAccepted ? (double)reply.InsurerTotalsOCF21C.Interest.LineCost : 0;
            // Always zeroed on reply, whatever the reply contains.
            mva.SubTotalOtherGS = 0;
            mva.AReimbursable_AdjusterResponseExplanation =
                reply.OCF21C_PAFReimbursableFees_AdjusterResponseExplanation;
            mva.AOtherInsuranceAmounts_AdjusterResponseExplanation = reply.OtherInsuranceAmountsOCF21C.AdjusterResponseExplanation;
            // The flag is stored as its ToString text. The received date is stored as a yyyy-MM-dd
            // string, or null when the reply has none.
            mva.AClaimFormReceived = reply.OCF21C_InsurerSignature_ClaimFormReceived.ToString();
            mva.AClaimFormReceivedDate =
                reply.OCF21C_InsurerSignature_ClaimFormReceivedDate != null ?
                ((DateTime)reply.OCF21C_InsurerSignature_ClaimFormReceivedDate).ToString("yyyy-MM-dd")
                : null;
            mva.ApprovedByOnPDF = reply.ApprovedByOnPDF;

            // PAF reimbursable lines are matched to details with ItemVCForShow 2. An empty or
            // non-numeric PMSGSKey becomes key 0.
            foreach (AdjusterResponseOCF21CPAFReimbursableLineItem r in
                reply.OCF21C_PAFReimbursable_LineItem)
            {
                var key = 0;
                if (!string.IsNullOrEmpty(r.PMSGSKey))
                {
                    int num;
                    if (int.TryParse(r.PMSGSKey, out num))
                    {
                        key = num;
                    }
                }

                // A detail's own PMSGSKey is compared when set, otherwise its ItemOrder. For
                // example, key "7" matches a detail with PMSGSKey 7, or one with a null PMSGSKey
                // and ItemOrder 7. If several rows match, the first is used. A reply line with no
                // match is skipped without error.
                var detail =
                    DbContext.InvoiceItemDetails.FirstOrDefault(
                        t => t.InvoiceID == docId &&
                            (t.PMSGSKey ?? t.ItemOrder) == key && t.ItemVCForShow == 2);
                if (detail != null)
                {
                    // Rate and amount both take the line cost, quantity is copied from the
                    // detail's own ItemQty, and adjuster taxes are forced to 0. On a non-accepted
                    // reply, rate, quantity and amount are all 0.
                    detail.aItemRate = submissionAccepted ? (double) r.LineCost : 0;
                    detail.aItemQty = submissionAccepted ? detail.ItemQty : 0;
                    detail.aItemAmount = submissionAccepted ? (double) r.LineCost : 0;
                    detail.aGST = 0;
                    detail.aPST = 0;
                    detail.aAdjusterReasonCode = r.Reason.ReasonCode;
                    detail.aAdjusterReasonCodeDesc = r.Reason.ReasonCodeDesc;
                    detail.aAdjusterReasonOtherCodeDesc = r.Reason.OtherReasonCodeDesc;
                }
            }
            // Same parsing and update as the PAF loop, but other reimbursable lines are matched
            // only against details with ItemVCForShow 0.
            foreach (AdjusterResponseOCF21COtherReimbursableLineItem r in
                reply.OCF21C_OtherReimbursable_LineItem)
            {
                var key = 0;
                if (!string.IsNullOrEmpty(r.PMSGSKey))
                {
                    int num;
                    if (int.TryParse(r.PMSGSKey, out num))
                    {
                        key = num;
                    }
                }

                var detail =
                    DbContext.InvoiceItemDetails.FirstOrDefault(
                        t => t.InvoiceID == docId &&
                            (t.PMSGSKey ?? t.ItemOrder) == key && t.ItemVCForShow == 0);
                if (detail != null)
                {
                    detail.aItemRate = submissionAccepted ? (double) r.LineCost : 0;
                    detail.aItemQty = submissionAccepted ? detail.ItemQty : 0;
                    detail.aItemAmount = submissionAccepted ? (double) r.LineCost : 0;
                    detail.aGST = 0;
                    detail.aPST = 0;
                    detail.aAdjusterReasonCode = r.Reason.ReasonCode;
                    detail.aAdjusterReasonCodeDesc = r.Reason.ReasonCodeDesc;
                    detail.aAdjusterReasonOtherCodeDesc = r.Reason.OtherReasonCodeDesc;
                }
            }
            // One save persists the header, MVA row and all item detail changes together.
            DbContext.SaveChanges();
            return true;
        }
        /// <summary>
        /// Undoes a recorded reply for the invoice docId and keeps or clears its HCAI link
        /// according to hcaiNumber. Returns false without saving if the header or MVA row is
        /// missing.
        /// </summary>
        private bool ResetOcf21CAdj(long docId, string hcaiNumber)
        {
            var invoice = DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);
            var mva = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);
            if (invoice == null || mva == null)
            {
                return false;
            }
            // Reply fields become null or empty here, whereas UpdateOcf21CReply writes 0 for
            // rejected amounts, so a reset row is distinguishable from a rejected one.
            invoice.InvoiceReplyDate = null;
            invoice.RepliedAs = string.Empty;
            invoice.ApprovedAmt = null;
            // A non-empty hcaiNumber gives status 1 and keeps the sent date. A null or empty one
            // gives status 0 and clears the sent date. For example, passing "" leaves the invoice
            // with status 0 and no sent date.
            invoice.InvoiceStatus = (short)(!string.IsNullOrEmpty(hcaiNumber) ? 1 : 0);
            if (string.IsNullOrEmpty(hcaiNumber))
            {
                invoice.InvoiceSentDate = null;
            }

            // Stored exactly as passed, so a null or empty argument overwrites any existing
            // document number.
            mva.HCAIDocumentNumber = hcaiNumber;
            // Every MVA field that UpdateOcf21CReply writes is nulled below, including
            // SubTotalOtherGS and the claim-form fields.
            mva.MOHTotalApprovedLineCost = null;
            mva.MOHTotalApprovedReasonCode = null;
            mva.MOHTotalApprovedReasonCodeDesc = null;
            mva.MOHTotalApprovedReasonCodeDescOther = null;
            mva.EHC1TotalApprovedLineCost = null;
            mva.EHC1TotalApprovedReasonCode = null;
            mva.EHC1TotalApprovedReasonCodeDesc = null;
            mva.EHC1TotalApprovedReasonCodeDescOther = null;
            mva.EHC2TotalApprovedLineCost = null;
            mva.EHC2TotalApprovedReasonCode = null;
            mva.EHC2TotalApprovedReasonCodeDesc = null;
            mva.EHC2TotalApprovedReasonCodeDescOther = null;

            mva.MOHTotalApprovedLineCost_Debit = null;
            mva.MOHTotalApprovedReasonCode_Debit = null;
            mva.MOHTotalApprovedReasonCodeDesc_Debit = null;
            mva.MOHTotalApprovedReasonCodeDescOther_Debit = null;
            mva.EHC1TotalApprovedLineCost_Debit = null;
            mva.EHC1TotalApprovedReasonCode_Debit = null;
            mva.EHC1TotalApprovedReasonCodeDesc_Debit = null;
            mva.EHC1TotalApprovedReasonCodeDescOther_Debit = null;
            mva.EHC2TotalApprovedLineCost_Debit = null;
            mva.EHC2TotalApprovedReasonCode_Debit = null;
            mva.EHC2TotalApprovedReasonCodeDesc_Debit = null;
            mva.EHC2TotalApprovedReasonCodeDescOther_Debit = null;

            mva.InsurerTotalMOHApproved = null;
            mva.InsurerTotalEHC12Approved = null;
            mva.AutoInsurerTotalApproved = null;
            mva.GSTApprovedLineCost = null;
            mva.GSTApprovedReasonCode = null;
            mva.GSTApprovedReasonCodeDesc = null;
            mva.GSTApprovedReasonCodeDescOther = null;
            mva.PSTApprovedLineCost = null;
            mva.PSTApprovedReasonCode = null;
            mva.PSTApprovedReasonCodeDesc = null;
            mva.PSTApprovedReasonCodeDescOther = null;
            mva.SubtotalGSApproved = null;
            mva.TotalInteresedApproved = null;
            mva.SubTotalOtherGS = null;
            mva.AReimbursable_AdjusterResponseExplanation = null;
            mva.AOtherInsuranceAmounts_AdjusterResponseExplanation = null;
            mva.AClaimFormReceived = null;
            mva.AClaimFormReceivedDate = null;
            mva.ApprovedByOnPDF = null;

            // Post when the MVA row has a CIDOL value, otherwise MOH. This only decides whether
            // value-3 details are cleared below.
            var isOCF21COfPost =
                mva.CIDOL != null
                    ? PAFTypeEnum.Post
                    : PAFTypeEnum.MOH;

            // Iterates the header's InvoiceItemDetails collection rather than querying DbContext
            // by id.
            foreach (InvoiceItemDetail t in invoice.InvoiceItemDetails)
            {
                // Rows with ItemVCForShow 2 are always cleared. Rows with 3 are cleared only when
                // the invoice is not Post, and other rows keep their values. For example, a
                // value-3 row stays as it is when CIDOL is set and is cleared when CIDOL is null.
                if (t.ItemVCForShow == 2 ||
                    (t.ItemVCForShow == 3 && isOCF21COfPost != PAFTypeEnum.Post))
                {
                    t.aItemRate = null;
                    t.aItemQty = null;
                    t.aItemAmount = null;
                    t.aGST = null;
                    t.aPST = null;
                    t.aAdjusterReasonCode = null;
                    t.aAdjusterReasonCodeDesc = null;
                    t.aAdjusterReasonOtherCodeDesc = null;
                }
            }

            // One save persists the header, MVA row and item detail resets together.
            DbContext.SaveChanges();
            return true;
        }
    }
}
