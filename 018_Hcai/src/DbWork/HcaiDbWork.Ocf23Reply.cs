/*
 * Writes an OCF23 adjudication onto the stored OCF23 record, its PaperWork record and its
 * goods-and-services lines. UpdateOcf23Reply copies amounts, reason codes and signing details from
 * a received reply. ResetOcf23Adj clears them to null, and SetOcf23NotApproved and
 * SetOcf23Approved fill them with zeros or with the claimed amounts. Each method finds the OCF23
 * by ReportID and returns false if it or its PaperWork is missing. Otherwise it commits every
 * change in one SaveChanges call and returns true.
 */
using System;
using System.Linq;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models.AR;
using Hcai.Models;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        /// <summary>
        /// The reply's Document_Status picks one of three RepliedAs labels. Amounts are copied
        /// unless the label is Not Approved, so a partially approved reply keeps its reply amounts.
        /// </summary>
        private bool UpdateOcf23Reply(HcaiTableLineItem item, ArOCF23 reply)
        {
            var docId = item.OCFID;
            // A reply without an adjuster response date is stamped with today's date.
            var date = reply.Adjuster_Response_Date ?? DateTime.Today;

            var ocf23 = DbContext.OCF23.FirstOrDefault(d => d.ReportID == docId);
            var pw = ocf23?.PaperWork;
            if (ocf23 == null || pw == null)
            {
                return false;
            }

            bool isApproved = true;
            string status;
            // The match ignores case through ToLower, and "responded" counts the same as
            // "approved". Any other status falls through to Not Approved, which zeroes every
            // amount below.
            if (reply.Document_Status.ToLower() == "approved" || reply.Document_Status.ToLower() == "responded")
            {
                status = "Approved";
            }
            else if (reply.Document_Status.ToLower() == "partially approved")
            {
                status = "Partially Approved";
            }
            else
            {
                status = "Not Approved";
                isApproved = false;
            }

            pw.ReplyDate = date.Date;
            // Every method here that writes a reply sets ReportStatus to 2, while ResetOcf23Adj
            // sets 0 or 1.
            pw.ReportStatus = 2;
            pw.RepliedAs = ConvertRepliedAs(status);
            pw.ApprovedAmount = isApproved ? (double)reply.OCF23_InsurerTotals_AutoInsurerTotal_Approved : 0;
            pw.HCAIDocumentNumber = reply.HCAI_Document_Number;

            // Sent and due values are filled only once, so a document already marked sent keeps
            // them. The time is formatted as a 12-hour string for GetOcfDueDate and then parsed
            // back, so DueTime carries that time of day on the date it is parsed.
            if (pw.SentDate is null)
            {
                var time = reply.Submission_Date.ToString("hh:mm:ss tt");
                var dueDate = GetOcfDueDate(DocumentType.OCF23, reply.Submission_Date, time);

                pw.DueDate = dueDate.Date;
                pw.DueTime = DateTime.Parse(time);
                pw.SentDate = reply.Submission_Date.Date;
            }

            foreach (var otherGs in reply.OCF23_OtherGS_LineItem)
            {
                // PMSGSKey is matched against ItemOrder, so "3" finds the line with ItemOrder 3.
                // An empty or non-numeric key becomes 0, and reply lines with no stored match are
                // skipped.
                var key = !string.IsNullOrEmpty(otherGs.PMSGSKey) && int.TryParse(otherGs.PMSGSKey, out var val) ? val : 0;

                var ocfGs = DbContext
                    .OCFGoodsAndServices
                    .FirstOrDefault(g => g.ReportID == docId && g.ItemOrder == key);
                if (ocfGs != null)
                {
                    // The rate is the reply's line cost spread over the stored quantity: LineCost
                    // 150 with ItemQty 3 gives 50. A zero quantity or a refusal gives 0 rather
                    // than dividing. Reason codes are copied either way.
                    ocfGs.aItemRate = isApproved && ocfGs.ItemQty > 0 ? (double)otherGs.LineCost / ocfGs.ItemQty : 0;
                    ocfGs.aItemQty = isApproved ? ocfGs.ItemQty : 0;
                    ocfGs.aItemAmount = isApproved ? (double)otherGs.LineCost : 0;
                    ocfGs.aAdjusterReasonCode = otherGs.Reason.ReasonCode;
                    ocfGs.aAdjusterReasonCodeDesc = otherGs.Reason.ReasonCodeDesc;
                    ocfGs.aAdjusterReasonOtherCodeDesc = otherGs.Reason.OtherReasonCodeDesc;
                }
            }

            ocf23.ATotal = isApproved ? (double)reply.OCF23_InsurerTotals_AutoInsurerTotal_Approved : 0;
            ocf23.ASubtotalSG = isApproved ? (double)reply.OCF23_InsurerTotals_SubTotalOtherGoodsandServices_Approved : 0;
            ocf23.ASubtotalPreApproved = isApproved ? (double)reply.OCF23_InsurerTotals_SubTotalPreApproved_Approved : 0;
            ocf23.SigningAdjuster_Date = date.Date;
            ocf23.SigningAdjuster_FirstName = reply.SigningAdjuster_FirstName;
            ocf23.SigningAdjuster_LastName = reply.SigningAdjuster_LastName;
            ocf23.OCF23_OtherGoodsAndServices_AdjusterResponseExplanation =
                    reply.OCF23_OtherGoodsAndServices_AdjusterResponseExplanation;
            ocf23.NameOfAdjusterOnPDF = reply.NameOfAdjusterOnPDF;
            // Each signature flag is true only when the reply flag equals FlagEnum.Yes.
            ocf23.InsurerSignature_ApplicantSignatureWaived = reply.OCF23_InsurerSignature_ApplicantSignatureWaived == FlagEnum.Yes;
            ocf23.InsurerSignature_ResponseForOtherGoodsAndServices = reply.OCF23_InsurerSignature_ResponseForOtherGoodsAndServices == FlagEnum.Yes;
            ocf23.InsurerSignature_PolicyInForceConfirmation = reply.OCF23_InsurerSignature_PolicyInForceConfirmation == FlagEnum.Yes;

            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// ReportStatus becomes 0 without an HCAI number and 1 with one. Sent and due values are
        /// removed only in the no-number case, so a submitted document keeps its submission
        /// timestamps.
        /// </summary>
        private bool ResetOcf23Adj(long docId, string hcaiNumber)
        {
            var ocf23 = DbContext.OCF23.FirstOrDefault(d => d.ReportID == docId);
            var pw = ocf23?.PaperWork;
            if (ocf23 == null || pw == null)
            {
                return false;
            }

            pw.ReplyDate = null;
            pw.ReportStatus = (short)(string.IsNullOrEmpty(hcaiNumber) ? 0 : 1);
            pw.RepliedAs = string.Empty;
            pw.HCAIDocumentNumber = hcaiNumber;
            pw.ApprovedAmount = null;

            if (string.IsNullOrEmpty(hcaiNumber))
            {
                pw.DueDate = null;
                pw.DueTime = null;
                pw.SentDate = null;
            }

            // GS
            foreach (var gs in ocf23.OCFGoodsAndServices)
            {
                // Lines are reached through the OCF23's own collection, whereas UpdateOcf23Reply
                // queries them by ReportID and ItemOrder.
                gs.aItemRate = null;
                gs.aItemQty = null;
                gs.aItemAmount = null;
                gs.aAdjusterReasonCode = null;
                gs.aAdjusterReasonCodeDesc = null;
                gs.aAdjusterReasonOtherCodeDesc = null;
            }

            // Totals and signing fields go to null, not the zeros that SetOcf23NotApproved writes.
            ocf23.ASubtotalPreApproved = null;
            ocf23.ASubtotalSG = null;
            ocf23.ATotal = null;
            ocf23.SigningAdjuster_Date = null;
            ocf23.SigningAdjuster_FirstName = null;
            ocf23.SigningAdjuster_LastName = null;
            ocf23.OCF23_OtherGoodsAndServices_AdjusterResponseExplanation = null;
            ocf23.NameOfAdjusterOnPDF = null;

            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Records a refusal without a reply object: approved amounts are 0, reason fields become
        /// empty strings, and the stored MVAAFirstName and MVAALastName serve as the signing
        /// adjuster.
        /// </summary>
        private bool SetOcf23NotApproved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var ocf23 = DbContext.OCF23.FirstOrDefault(d => d.ReportID == docId);
            var pw = ocf23?.PaperWork;
            if (ocf23 == null || pw == null)
            {
                return false;
            }

            pw.ReplyDate = adjReplyDate.Date;
            pw.ReportStatus = 2;
            pw.RepliedAs = "Not Approved";
            pw.ApprovedAmount = 0;
            pw.HCAIDocumentNumber = hcaiNumber;

            if (pw.SentDate is null)
            {
                // The due date here is based on the adjuster reply date, and that same date
                // becomes the sent date.
                var time = adjReplyDate.ToString("hh:mm:ss tt");
                var dueDate = GetOcfDueDate(DocumentType.OCF23, adjReplyDate, time);

                pw.DueDate = dueDate.Date;
                pw.DueTime = DateTime.Parse(time);
                pw.SentDate = adjReplyDate.Date;
            }

            // GS
            foreach (var gs in ocf23.OCFGoodsAndServices)
            {
                gs.aItemRate = 0;
                gs.aItemQty = 0;
                gs.aItemAmount = 0;
                gs.aAdjusterReasonCode = string.Empty;
                gs.aAdjusterReasonCodeDesc = string.Empty;
                gs.aAdjusterReasonOtherCodeDesc = string.Empty;
            }

            ocf23.ASubtotalSG = 0;
            ocf23.ASubtotalPreApproved = 0;
            ocf23.ATotal = 0;
            ocf23.SigningAdjuster_Date = adjReplyDate.Date;
            ocf23.SigningAdjuster_FirstName = ocf23.MVAAFirstName;
            ocf23.SigningAdjuster_LastName = ocf23.MVAALastName;
            ocf23.OCF23_OtherGoodsAndServices_AdjusterResponseExplanation = string.Empty;
            // The first and last names are joined by one space, so two empty names give a single
            // space.
            ocf23.NameOfAdjusterOnPDF = ocf23.MVAAFirstName + " " + ocf23.MVAALastName;

            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Records full approval by copying each claimed figure into its approved counterpart. Per
        /// line these are ItemRate, ItemQty and ItemAmount, and for the form SubtotalPAFM goes into
        /// ASubtotalPreApproved, along with SubtotalSG and Total, which also becomes
        /// ApprovedAmount.
        /// </summary>
        private bool SetOcf23Approved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var ocf23 = DbContext.OCF23.FirstOrDefault(d => d.ReportID == docId);
            var pw = ocf23?.PaperWork;
            if (ocf23 == null || pw == null)
            {
                return false;
            }

            pw.ReplyDate = adjReplyDate.Date;
            pw.ReportStatus = 2;
            pw.RepliedAs = "Approved";
            pw.ApprovedAmount = ocf23.Total;
            pw.HCAIDocumentNumber = hcaiNumber;

            if (pw.SentDate is null)
            {
                var time = adjReplyDate.ToString("hh:mm:ss tt");
                // The due-date calculation gets the reply date cut to midnight, while the time
                // string still comes from the full value.
                var dueDate = GetOcfDueDate(DocumentType.OCF23, adjReplyDate.Date, time);

                pw.DueDate = dueDate.Date;
                pw.DueTime = DateTime.Parse(time);
                pw.SentDate = adjReplyDate.Date;
            }

            // GS
            foreach (var gs in ocf23.OCFGoodsAndServices)
            {
                gs.aItemRate = gs.ItemRate;
                gs.aItemQty = gs.ItemQty;
                gs.aItemAmount = gs.ItemAmount;
                gs.aAdjusterReasonCode = string.Empty;
                gs.aAdjusterReasonCodeDesc = string.Empty;
                gs.aAdjusterReasonOtherCodeDesc = string.Empty;
            }

            ocf23.ASubtotalPreApproved = ocf23.SubtotalPAFM;
            ocf23.ASubtotalSG = ocf23.SubtotalSG;
            ocf23.ATotal = ocf23.Total;
            ocf23.SigningAdjuster_Date = adjReplyDate.Date;
            ocf23.SigningAdjuster_FirstName = ocf23.MVAAFirstName;
            ocf23.SigningAdjuster_LastName = ocf23.MVAALastName;
            ocf23.OCF23_OtherGoodsAndServices_AdjusterResponseExplanation = string.Empty;
            ocf23.NameOfAdjusterOnPDF = ocf23.MVAAFirstName + " " + ocf23.MVAALastName;

            DbContext.SaveChanges();

            return true;
        }
    }
}
