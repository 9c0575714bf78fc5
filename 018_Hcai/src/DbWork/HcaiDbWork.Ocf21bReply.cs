/*
 * Records an adjuster's reply to an OCF21B invoice in three places: the invoice's general row, its
 * MVA row and its line-item rows, all saved through the shared DbContext. UpdateOcf21BReply copies
 * amounts, reason codes and explanations from an ArOCF21b reply. ResetOcf21BAdj clears the same
 * fields to null. SetOcf21BNotApproved fills them with zeros and empty strings. Each method first
 * looks up the general and MVA rows by invoice id and returns false, with nothing changed, if
 * either is missing; otherwise it calls SaveChanges once and returns true.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Xsl;
using CustomElements;
using Hcai.Models;
using Hcai.ViewModels;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.Answer;
using Pelterel.HcaiPms.Client.Models.AR;
using Alert = WPFCustomMessageBox.CustomMessageBox;
using Client.Base.Models;
using Veldenia.Models;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork:IDisposable
    {
          /// <summary>
          /// docId comes from ocfItem.OCFID and is matched against InvoiceID in the general, MVA
          /// and line tables. The result is false when either header row is absent and true after
          /// saving.
          /// </summary>
          private bool UpdateOcf21BReply(HcaiTableLineItem ocfItem,ArOCF21b reply)
        {
            long docId = ocfItem.OCFID;
            var replyDate =  reply.Adjuster_Response_Date  ;
            var totalApproved = true;

            string replyStatus;
            // Status matching ignores case through ToLower, and "approved" and "responded" both
            // map to "Approved". Only the final branch clears totalApproved, so a partially
            // approved reply still copies its amounts. Example: "PARTIALLY APPROVED" gives
            // replyStatus "Partially Approved" with totalApproved true.
            if (reply.Document_Status.ToLower() == "approved" || reply.Document_Status.ToLower() == "responded")
            {
                replyStatus = "Approved";
            }
            else if (reply.Document_Status.ToLower() == "partially approved")
            {
                replyStatus = "Partially Approved";
            }
            else
            {
                // Any other status, including an empty one, forces every amount below to 0, but
                // reason codes and explanations are still copied from the reply.
                replyStatus = "Not Approved";
                totalApproved = false;
            }
            var miMaster =
                DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);

            var miMva = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);

            // Both rows must exist. Returning here means no field is touched and SaveChanges is
            // not called.
            if (miMaster == null || miMva == null)
            {
                return false;
            }
            // Status 1 is also what SetOcf21BNotApproved writes, and what ResetOcf21BAdj keeps
            // when an HCAI number remains.
            miMaster.InvoiceStatus = 1;
            miMaster.InvoiceReplyDate = replyDate;
            miMaster.RepliedAs = replyStatus;
            // ApprovedAmt takes the same AutoInsurerTotal_Approved value that is written to
            // AutoInsurerTotalApproved further down. The double? cast lets the conditional choose
            // between a nullable value and 0.
            miMaster.ApprovedAmt = totalApproved
                ? (double?)(double) reply.InsurerTotalsOCF21B.AutoInsurerTotal_Approved  : 0;
            // An existing sent date is kept. Only a missing one is filled, using the date part of
            // the reply's Submission_Date.
            if (miMaster.InvoiceSentDate == null)
            {
                miMaster.InvoiceSentDate = reply.Submission_Date.Date ;
            }
            miMva.HCAIDocumentNumber = reply.HCAI_Document_Number;        
            // Each cost field from here on follows one pattern: the line cost becomes 0 when not
            // approved, while the reason code, description and other description are copied either
            // way.
            miMva.MOHTotalApprovedLineCost = totalApproved ? (double) reply.OtherInsuranceAmountsOCF21B.MOH.LineCost : 0;
            miMva.MOHTotalApprovedReasonCode = reply.OtherInsuranceAmountsOCF21B.MOH.Reason.ReasonCode;
            miMva.MOHTotalApprovedReasonCodeDesc = reply.OtherInsuranceAmountsOCF21B.MOH.Reason.ReasonCodeDesc;
            miMva.MOHTotalApprovedReasonCodeDescOther = reply.OtherInsuranceAmountsOCF21B.MOH.Reason.OtherReasonCodeDesc;
            miMva.EHC1TotalApprovedLineCost = totalApproved ? (double) reply.OtherInsuranceAmountsOCF21B.Insurer1.LineCost : 0;
            miMva.EHC1TotalApprovedReasonCode = reply.OtherInsuranceAmountsOCF21B.Insurer1.Reason.ReasonCode;
            miMva.EHC1TotalApprovedReasonCodeDesc = reply.OtherInsuranceAmountsOCF21B.Insurer1.Reason.ReasonCodeDesc;
            miMva.EHC1TotalApprovedReasonCodeDescOther = reply.OtherInsuranceAmountsOCF21B.Insurer1.Reason.OtherReasonCodeDesc;
            miMva.EHC2TotalApprovedLineCost = totalApproved ? (double) reply.OtherInsuranceAmountsOCF21B.Insurer2.LineCost : 0;
            miMva.EHC2TotalApprovedReasonCode = reply.OtherInsuranceAmountsOCF21B.Insurer2.Reason.ReasonCode;
            miMva.EHC2TotalApprovedReasonCodeDesc = reply.OtherInsuranceAmountsOCF21B.Insurer2.Reason.ReasonCodeDesc;
            miMva.EHC2TotalApprovedReasonCodeDescOther = reply.OtherInsuranceAmountsOCF21B.Insurer2.Reason.OtherReasonCodeDesc;
            miMva.MOHTotalApprovedLineCost_Debit = totalApproved ? (double) reply.OtherInsuranceAmountsOCF21B.MOHDebits.LineCost : 0;
            miMva.MOHTotalApprovedReasonCode_Debit = reply.OtherInsuranceAmountsOCF21B.MOHDebits.Reason.ReasonCode;
            miMva.MOHTotalApprovedReasonCodeDesc_Debit = reply.OtherInsuranceAmountsOCF21B.MOHDebits.Reason.ReasonCodeDesc;
            miMva.MOHTotalApprovedReasonCodeDescOther_Debit = reply.OtherInsuranceAmountsOCF21B.MOHDebits.Reason.OtherReasonCodeDesc;
            miMva.EHC1TotalApprovedLineCost_Debit = totalApproved ? (double) reply.OtherInsuranceAmountsOCF21B.Insurer1Debits.LineCost : 0;
            miMva.EHC1TotalApprovedReasonCode_Debit = reply.OtherInsuranceAmountsOCF21B.Insurer1Debits.Reason.ReasonCode;
            miMva.EHC1TotalApprovedReasonCodeDesc_Debit = reply.OtherInsuranceAmountsOCF21B.Insurer1Debits.Reason.ReasonCodeDesc;
            miMva.EHC1TotalApprovedReasonCodeDescOther_Debit = reply.OtherInsuranceAmountsOCF21B.Insurer1Debits.Reason.OtherReasonCodeDesc;
            miMva.EHC2TotalApprovedLineCost_Debit = totalApproved ? (double) reply.OtherInsuranceAmountsOCF21B.Insurer2Debits.LineCost : 0;
            miMva.EHC2TotalApprovedReasonCode_Debit = reply.OtherInsuranceAmountsOCF21B.Insurer2Debits.Reason.ReasonCode;
            miMva.EHC2TotalApprovedReasonCodeDesc_Debit = reply.OtherInsuranceAmountsOCF21B.Insurer2Debits.Reason.ReasonCodeDesc;
            miMva.EHC2TotalApprovedReasonCodeDescOther_Debit = reply.OtherInsuranceAmountsOCF21B.Insurer2Debits.Reason.OtherReasonCodeDesc;
            miMva.InsurerTotalMOHApproved = totalApproved ? (double) reply.InsurerTotalsOCF21B.MOH_Approved : 0;
            miMva.InsurerTotalEHC12Approved = totalApproved ? (double) reply.InsurerTotalsOCF21B.OtherInsurers_Approved : 0;
            miMva.AutoInsurerTotalApproved = totalApproved ? (double) reply.InsurerTotalsOCF21B.AutoInsurerTotal_Approved : 0;
            miMva.GSTApprovedLineCost = totalApproved ? (double) reply.InsurerTotalsOCF21B.GST.LineCost : 0;
            miMva.GSTApprovedReasonCode = reply.InsurerTotalsOCF21B.GST.Reason.ReasonCode;
            miMva.GSTApprovedReasonCodeDesc = reply.InsurerTotalsOCF21B.GST.Reason.ReasonCodeDesc;
            miMva.GSTApprovedReasonCodeDescOther = reply.InsurerTotalsOCF21B.GST.Reason.OtherReasonCodeDesc;
            miMva.PSTApprovedLineCost = totalApproved ? (double) reply.InsurerTotalsOCF21B.PST.LineCost : 0;
            miMva.PSTApprovedReasonCode = reply.InsurerTotalsOCF21B.PST.Reason.ReasonCode;
            miMva.PSTApprovedReasonCodeDesc = reply.InsurerTotalsOCF21B.PST.Reason.ReasonCodeDesc;
            miMva.PSTApprovedReasonCodeDescOther = reply.InsurerTotalsOCF21B.PST.Reason.OtherReasonCodeDesc;
            miMva.SubtotalGSApproved = totalApproved ? (double) reply.InsurerTotalsOCF21B.SubTotal_Approved : 0;
            miMva.TotalInteresedApproved = totalApproved ? (double) reply.InsurerTotalsOCF21B.Interest.LineCost : 0;
            // SubTotalOtherGS is set to 0 whatever the reply says, the same value
            // SetOcf21BNotApproved writes.
            miMva.SubTotalOtherGS = 0;
            miMva.AReimbursable_AdjusterResponseExplanation = reply.OCF21B_ReimbursableGoodsAndServices_AdjusterResponseExplanation;
            miMva.AOtherInsuranceAmounts_AdjusterResponseExplanation =
                reply.OtherInsuranceAmountsOCF21B.AdjusterResponseExplanation;
            // The claim-form flag is stored as its ToString text. The date is stored as a
            // "yyyy-MM-dd" string, or null when the reply carries no date.
            miMva.AClaimFormReceived = reply.OCF21B_InsurerSignature_ClaimFormReceived.ToString();
            miMva.AClaimFormReceivedDate = reply.OCF21B_InsurerSignature_ClaimFormReceivedDate.HasValue
                ? reply.OCF21B_InsurerSignature_ClaimFormReceivedDate.GetValueOrDefault().ToString("yyyy-MM-dd")
                : null;
            miMva.ApprovedByOnPDF = reply.ApprovedByOnPDF;

            // Each reply line is matched to a stored line of this invoice. Reply lines with no
            // match are skipped without error.
            foreach (AdjusterResponseOCF21BLineItem detail in reply.OCF21B_LineItem)
                {
                    int intKey;
                    // The reply's PMSGSKey is parsed as an int. An empty or non-numeric key falls
                    // back to 0. Example: "3" gives 3 and "x7" gives 0.
                    int orderKey = (!string.IsNullOrEmpty(detail.PMSGSKey) && int.TryParse(detail.PMSGSKey, out intKey))
                        ? intKey
                        : 0;

                    // A stored line is compared by its own PMSGSKey when set, otherwise by
                    // ItemOrder. Example: a row with a null PMSGSKey and ItemOrder 3 matches reply
                    // key "3". Only the first matching row is updated.
                    var originalItem =
                        DbContext.InvoiceItemDetails.FirstOrDefault(
                            t => t.InvoiceID == docId &&
                                 (t.PMSGSKey ?? t.ItemOrder) == orderKey);
                    if (originalItem != null)
                    {
                        originalItem.aItemRate = totalApproved ? (double) detail.LineCost : 0;
                        // The reply supplies only a line cost, so the approved quantity copies the
                        // stored billed ItemQty, and both rate and amount take LineCost.
                        originalItem.aItemQty = totalApproved ? originalItem.ItemQty : 0;
                        originalItem.aItemAmount = totalApproved ?  (double) detail.LineCost : 0;
                        // GST and PST flags become 1 for Y and 0 otherwise. Unlike the amounts,
                        // they are set regardless of totalApproved.
                        originalItem.aGST =  (double?) (detail.GST==FlagEnum.Y? 1:0);
                        originalItem.aPST = (double?) (detail.PST == FlagEnum.Y ? 1 : 0);
                        originalItem.aAdjusterReasonCode = detail.Reason.ReasonCode;
                        originalItem.aAdjusterReasonCodeDesc = detail.Reason.ReasonCodeDesc;
                        originalItem.aAdjusterReasonOtherCodeDesc = detail.Reason.OtherReasonCodeDesc;
                    }
                }

                // A single save commits the header, MVA and line changes together.
                DbContext.SaveChanges();

                return true;
        }
        /// <summary>
        /// Returns the invoice to an unreplied state by setting reply fields to null rather than
        /// zero. hcaiNumber decides whether the invoice still counts as submitted.
        /// </summary>
        private bool ResetOcf21BAdj(long docId,string hcaiNumber)
        {
            var miMaster =
                DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);

            var miMva = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);

            if (miMaster == null || miMva == null)
            {
                return false;
            }
           
            miMaster.InvoiceReplyDate = null;
            miMaster.RepliedAs = string.Empty;
            miMaster.ApprovedAmt = null;
            // A non-empty hcaiNumber keeps status 1 and the existing sent date. A null or empty
            // one gives status 0 and clears InvoiceSentDate. Example: "" yields status 0 with no
            // sent date.
            miMaster.InvoiceStatus = (short)(!string.IsNullOrEmpty(hcaiNumber)? 1:0);
            if (string.IsNullOrEmpty(hcaiNumber))
            {
                miMaster.InvoiceSentDate = null;
            }
            // The stored HCAI number is overwritten with the argument, so a null or empty argument
            // replaces any earlier value.
            miMva.HCAIDocumentNumber = hcaiNumber;        
            miMva.MOHTotalApprovedLineCost = null;
            miMva.MOHTotalApprovedReasonCode = null;
            miMva.MOHTotalApprovedReasonCodeDesc = null;
            miMva.MOHTotalApprovedReasonCodeDescOther = null;
            miMva.EHC1TotalApprovedLineCost = null;
            miMva.EHC1TotalApprovedReasonCode = null;
            miMva.EHC1TotalApprovedReasonCodeDesc = null;
            miMva.EHC1TotalApprovedReasonCodeDescOther = null;
            miMva.EHC2TotalApprovedLineCost = null;
            miMva.EHC2TotalApprovedReasonCode = null;
            miMva.EHC2TotalApprovedReasonCodeDesc = null;
            miMva.EHC2TotalApprovedReasonCodeDescOther = null;
            miMva.MOHTotalApprovedLineCost_Debit = null;
            miMva.MOHTotalApprovedReasonCode_Debit = null;
            miMva.MOHTotalApprovedReasonCodeDesc_Debit = null;
            miMva.MOHTotalApprovedReasonCodeDescOther_Debit = null;
            miMva.EHC1TotalApprovedLineCost_Debit = null;
            miMva.EHC1TotalApprovedReasonCode_Debit = null;
            miMva.EHC1TotalApprovedReasonCodeDesc_Debit = null;
            miMva.EHC1TotalApprovedReasonCodeDescOther_Debit = null;
            miMva.EHC2TotalApprovedLineCost_Debit = null;
            miMva.EHC2TotalApprovedReasonCode_Debit = null;
            miMva.EHC2TotalApprovedReasonCodeDesc_Debit = null;
            miMva.EHC2TotalApprovedReasonCodeDescOther_Debit = null;
            miMva.InsurerTotalMOHApproved = null;
            miMva.InsurerTotalEHC12Approved = null;
            miMva.AutoInsurerTotalApproved = null;
            miMva.GSTApprovedLineCost = null;
            miMva.GSTApprovedReasonCode = null;
            miMva.GSTApprovedReasonCodeDesc = null;
            miMva.GSTApprovedReasonCodeDescOther = null;
            miMva.PSTApprovedLineCost = null;
            miMva.PSTApprovedReasonCode = null;
            miMva.PSTApprovedReasonCodeDesc = null;
            miMva.PSTApprovedReasonCodeDescOther = null;
            miMva.SubtotalGSApproved = null;
            miMva.TotalInteresedApproved = null;
            // Here SubTotalOtherGS becomes null, whereas the update and not-approved paths write
            // 0.
            miMva.SubTotalOtherGS = null;
            miMva.AReimbursable_AdjusterResponseExplanation = null;
            miMva.AOtherInsuranceAmounts_AdjusterResponseExplanation =null;
            miMva.AClaimFormReceived = null;
            miMva.AClaimFormReceivedDate = null;
            miMva.ApprovedByOnPDF = null;
                
                // The lines are reached through the general row's InvoiceItemDetails navigation,
                // not a key match, so every line under this invoice is cleared, including those a
                // reply would not have matched.
                foreach (var detail in miMaster.InvoiceItemDetails)
                {
                   
                        detail.aItemRate = null;
                        detail.aItemQty =null;
                        detail.aItemAmount =null;
                        detail.aGST =  null;
                        detail.aPST = null;
                        detail.aAdjusterReasonCode = null;
                        detail.aAdjusterReasonCodeDesc = null;
                        detail.aAdjusterReasonOtherCodeDesc =null;
                   
                }

                DbContext.SaveChanges();

                return true;
        }

        /// <summary>
        /// Records a not-approved outcome without a reply object. Amounts become 0 and text becomes
        /// an empty string, which sets it apart from ResetOcf21BAdj's nulls, and the given reply
        /// date is stamped.
        /// </summary>
        private bool SetOcf21BNotApproved(long docId, string hcaiNumber,DateTime adjReplyDate)
        {
            var miMaster =
                DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);

            var miMva = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);

            if (miMaster == null || miMva == null)
            {
                return false;
            }

            // "Not Approved" is the same status text that UpdateOcf21BReply writes in its fallback
            // branch.
            miMaster.InvoiceReplyDate = adjReplyDate;
            miMaster.RepliedAs = "Not Approved";
            miMaster.ApprovedAmt = 0;
            miMaster.InvoiceStatus = 1;
            // As in the update, an existing sent date stays, and a missing one takes the date part
            // of adjReplyDate.
            if (miMaster.InvoiceSentDate == null)
            {
                miMaster.InvoiceSentDate = adjReplyDate.Date;
            }
            // The passed HCAI number is stored as given, replacing any earlier value.
            miMva.HCAIDocumentNumber = hcaiNumber;
            miMva.MOHTotalApprovedLineCost = 0;
            miMva.MOHTotalApprovedReasonCode =string.Empty;
            miMva.MOHTotalApprovedReasonCodeDesc = string.Empty;
            miMva.MOHTotalApprovedReasonCodeDescOther = string.Empty;
            miMva.EHC1TotalApprovedLineCost = 0;
            miMva.EHC1TotalApprovedReasonCode = string.Empty;
            miMva.EHC1TotalApprovedReasonCodeDesc = string.Empty;
            miMva.EHC1TotalApprovedReasonCodeDescOther = string.Empty;
            miMva.EHC2TotalApprovedLineCost = 0;
            miMva.EHC2TotalApprovedReasonCode = string.Empty;
            miMva.EHC2TotalApprovedReasonCodeDesc = string.Empty;
            miMva.EHC2TotalApprovedReasonCodeDescOther = string.Empty;
            miMva.MOHTotalApprovedLineCost_Debit = 0;
            miMva.MOHTotalApprovedReasonCode_Debit = string.Empty;
            miMva.MOHTotalApprovedReasonCodeDesc_Debit = string.Empty;
            miMva.MOHTotalApprovedReasonCodeDescOther_Debit = string.Empty;
            miMva.EHC1TotalApprovedLineCost_Debit = 0;
            miMva.EHC1TotalApprovedReasonCode_Debit = string.Empty;
            miMva.EHC1TotalApprovedReasonCodeDesc_Debit = string.Empty;
            miMva.EHC1TotalApprovedReasonCodeDescOther_Debit = string.Empty;
            miMva.EHC2TotalApprovedLineCost_Debit = 0;
            miMva.EHC2TotalApprovedReasonCode_Debit = string.Empty;
            miMva.EHC2TotalApprovedReasonCodeDesc_Debit = string.Empty;
            miMva.EHC2TotalApprovedReasonCodeDescOther_Debit = string.Empty;
            miMva.InsurerTotalMOHApproved = 0;
            miMva.InsurerTotalEHC12Approved = 0;
            miMva.AutoInsurerTotalApproved = 0;
            miMva.GSTApprovedLineCost = 0;
            miMva.GSTApprovedReasonCode = string.Empty;
            miMva.GSTApprovedReasonCodeDesc = string.Empty;
            miMva.GSTApprovedReasonCodeDescOther = string.Empty;
            miMva.PSTApprovedLineCost = 0;
            miMva.PSTApprovedReasonCode = string.Empty;
            miMva.PSTApprovedReasonCodeDesc = string.Empty;
            miMva.PSTApprovedReasonCodeDescOther = string.Empty;
            miMva.SubtotalGSApproved = 0;
            miMva.TotalInteresedApproved = 0;
            // SubTotalOtherGS is 0 here, the same value UpdateOcf21BReply writes.
            miMva.SubTotalOtherGS = 0;
            miMva.AReimbursable_AdjusterResponseExplanation = string.Empty;
            miMva.AOtherInsuranceAmounts_AdjusterResponseExplanation = string.Empty;
            // Both claim-form fields are empty strings rather than the "yyyy-MM-dd" text or null
            // used elsewhere.
            miMva.AClaimFormReceived = string.Empty;
            miMva.AClaimFormReceivedDate = string.Empty;
            // The signer is built from the adjuster name fields already on the MVA row, joined by
            // a space. C# concatenation treats null parts as empty, so two missing names give a
            // single space.
            miMva.ApprovedByOnPDF = miMva.IIAdjFirstName + " " + miMva.IIAdjLastName;

            // Every stored line under the invoice gets zero amounts, GST and PST flags of 0 (the
            // update's value for a flag other than Y) and empty reason text.
            foreach (InvoiceItemDetail detail in miMaster.InvoiceItemDetails)
            {
                detail.aItemRate = 0;
                detail.aItemQty = 0;
                detail.aItemAmount = 0;
                detail.aGST = 0;
                detail.aPST = 0;
                detail.aAdjusterReasonCode = string.Empty;
                detail.aAdjusterReasonCodeDesc = string.Empty;
                detail.aAdjusterReasonOtherCodeDesc = string.Empty;
            }

            // All header, MVA and line changes are committed in this one call before true is
            // returned.
            DbContext.SaveChanges();

            return true;
        }


    }
}
