/*
 * Reads and writes OCF18 treatment-plan records through DbContext. ReadDocOcf18 turns a stored
 * OCF18 row into a ReportOcf18, which holds header data, providers A to F, goods and services
 * lines with remaining quantities taken from PlanBillInfo, and totals; approved figures are filled
 * in only when the line item's status is Complete or HasReply. UpdateOcf18Reply writes an adjuster
 * reply into the paperwork, the line items and the document's approved totals. ResetOcf18Adj
 * clears those same fields back to null, and SetOcf18NotApproved fills them with zeros and empty
 * strings. Each write method returns false without changing anything when the document or its
 * paperwork is missing; otherwise it saves once at the end and returns true.
 */
using System;
using System.Linq;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models;
using Pelterel.HcaiPms.Client.Utils;
using Pelterel.HcaiPms.Client.Models.AR;
using Hcai.Models;
using Hcai.Report.Model.Common;
using Hcai.Report.Model.Ocf18;


namespace Hcai.DbWork
{
    public partial class HcaiDbWork
    {
        #region Read routines

        /// <summary>
        /// Returns null when no OCF18 row has the line item's OCFID. Status, dates, error text and
        /// plan number come from ocfItem, while names, insurer and claim data come from the stored
        /// row.
        /// </summary>
        private ReportOcf18 ReadDocOcf18(HcaiTableLineItem ocfItem)
        {
            var ocf = DbContext.OCF18
                          .FirstOrDefault(d => d.ReportID == ocfItem.OCFID);

            if (ocf == null)
            {
                return null;
            }

            // Every approved value below depends on this flag: for any other status the approved
            // rates, quantities, amounts and totals are 0 and the approved tax is an empty string.
            bool isApproved = ocfItem.OCFStatus == (int) HcaiStatus.Complete || 
                              ocfItem.OCFStatus == (int) HcaiStatus.HasReply;

            // Missing values fall back: SentDate becomes DateTime.MinValue, and ClinicName becomes
            // "Unknown" when there is no Business_Center row. The applicant name adds the middle
            // name only when it is non-empty, so "Ann", "", "Lee" gives "Ann Lee" and "Ann", "B",
            // "Lee" gives "Ann B Lee". PlanNo joins the OCF type and plan number with a hyphen.
            var result = new ReportOcf18
            {
                DocId = ocfItem.OCFID,
                OcfType = ocfItem.OCFType,
                OcfStatusId = ocfItem.OCFStatus,
                OcfStatus = HcaiStatusHelper.ToName((HcaiStatus)ocfItem.OCFStatus),
                StatusDate = ocfItem.StatusDate,
                SentDate = ocf.PaperWork.SentDate ?? DateTime.MinValue,
                LockStatus = ocfItem.LockStatus,
                DocumentDate = ocfItem.DocumentDate,
                ClinicName = DbContext.Business_Center.FirstOrDefault()?.BusinessName ?? "Unknown",
                Error = ocfItem.ErrorMsg,
                DaysDelayed = ocfItem.NumberOfDays?.ToString(),
                HcaiDocumentNumber = ocfItem.HCAINumber,
                Category = GetCategory(ocf.PaperWork.CategoryID),
                CaseId = ocfItem.CaseID,
                ApplicantName = ocf.CIFirstName + (string.IsNullOrEmpty(ocf.CIMiddleName) ? string.Empty : " " + ocf.CIMiddleName) + " " + ocf.CILastName,
                AdjusterName = ocf.MVAAFirstName + " " + ocf.MVAALastName,
                InsurerCompany = ocf.MVAInsName,
                ApplicantClaim = ocf.CIClaimNo,
                ApplicantPolicy = ocf.CIPolicyNo,
                DateofLoss = ocf.CIDOA,
                PlanNo = $"{ocfItem.OCFType}-{ocfItem.PlanNo}"
            };

            // ** Read all providers
            for (char ltr = 'A'; ltr <= 'F'; ltr++)
            {
                // Checks six provider slots, A to F. Slots whose provider is null or has an empty
                // FullName are skipped, so RefProviders holds only the filled slots, in letter
                // order.
                var provider = GetProviderByLetterOcf18(ocf, ltr.ToString());
                if (!string.IsNullOrEmpty(provider?.FullName))
                {
                    result.RefProviders.Add(provider);
                }
            }

            #region --- Services and Goods

            // Read plan summary info
            var planInfo = new PlanBillInfo();
            // PlanBillInfo supplies, for each item, the units already unbilled and invoiced
            // against this plan; the remaining-quantity step below reads both lists.
            planInfo.Fill4Plan(DbContext, ocfItem.OCFID);

            // Sorting by ItemOrder keeps ServiceDescriptions in form order. That order is also
            // what the Sum calls below walk over.
            var items = DbContext.OCFGoodsAndServices
                         .Where(s => s.ReportID == ocfItem.OCFID)
                         .OrderBy(s => s.ItemOrder)
                         .ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];

                // The service code is stored with its dots removed. A null ItemOrder, unit count,
                // rate, quantity or amount becomes 0.
                var desc = new ServiceDescription()
                {
                    ItemOrder = item.ItemOrder ?? 0,
                    Code = item.ItemServiceCode.Replace(".", ""),
                    Description = item.ItemDescription,
                    Pr = item.ItemPR,
                    FirstServiceDate = item.BlockStartDate ?? DateTime.MinValue,
                    Measure = item.ItemMeasure,
                    Units = (double)(item.ItemBaseUnit ?? 0d),
                    ProposedTax = GetTax(ocfItem.DocumentDate, item.GST, item.PST),
                    ProposedRate = (double)(item.ItemRate ?? 0d),
                    ProposedQty = item.ItemQty ?? 0,
                    ProposedAmount = (double)(item.ItemAmount ?? 0d),
                    ApprovedTax = isApproved ? GetTax(ocfItem.DocumentDate, item.aGST, item.aPST) : "",
                    ApprovedRate = isApproved ? (double)(item.aItemRate ?? 0d) : 0d,
                    ApprovedQty = isApproved ? (item.aItemQty ?? 0) : 0,
                    ApprovedAmount = isApproved ? (double)(item.aItemAmount ?? 0d) : 0d,
                    AdjusterReason = GetAdjusterReason(item.aAdjusterReasonCode, item.aAdjusterReasonCodeDesc, item.aAdjusterReasonOtherCodeDesc),
                    GST = item.GST,
                    PST = item.PST,
                };

                // now calculate remainder qtys
                var planUnb = planInfo.Unbilled.FirstOrDefault(p => p.ItemId == item.ItemID && p.ItemCategory == item.ItemCategory);
                // Matching on both ItemId and ItemCategory keeps items that share an id across
                // categories apart. When an item is in neither list it counts as 0 units used.
                var planInv = planInfo.Invoiced.FirstOrDefault(p => p.ItemId == item.ItemID && p.ItemCategory == item.ItemCategory);
                double units = (planUnb?.Units ?? 0d) + (planInv?.Units ?? 0d);
                // Used units are turned into sessions by dividing by the item's per-session units.
                // For example, 1.5 unbilled plus 1.0 invoiced gives 2.5 units; at 0.5 units per
                // item that is 5 used, and a proposed quantity of 8 leaves 3. When Units is 0 no
                // usage is counted, so the remainder equals the quantity.
                double usedQty = desc.Units != 0d ? units / desc.Units : 0d;
                // Rounds to two decimals with midpoints away from zero. The remainder goes
                // negative when usage exceeds the quantity. ApprovedRemQty subtracts the same
                // usage, so with no approval it is minus the used quantity.
                desc.ProposedRemQty = Math.Round(desc.ProposedQty - usedQty, 2, MidpointRounding.AwayFromZero);
                desc.ApprovedRemQty = Math.Round(desc.ApprovedQty - usedQty, 2, MidpointRounding.AwayFromZero);

                result.ServiceDescriptions.Add(desc);
            }

            // ** Fill totals
            if (result.ServiceDescriptions.Any())
            {
                // Subtotals are set only when at least one line exists; with no lines they keep
                // whatever values ReportOcf18 starts with.
                result.SubtotalProposedQty = result.ServiceDescriptions.Sum(s => s.ProposedQty);
                result.SubtotalProposedRemQty = result.ServiceDescriptions.Sum(s => s.ProposedRemQty);
                result.SubtotalProposedAmount = result.ServiceDescriptions.Sum(s => s.ProposedAmount);

                result.SubtotalApprovedQty = isApproved ? result.ServiceDescriptions.Sum(s => s.ApprovedQty) : 0;
                result.SubtotalApprovedRemQty = isApproved ? result.ServiceDescriptions.Sum(s => s.ApprovedRemQty) : 0d;
                result.SubtotalApprovedAmount = isApproved ? result.ServiceDescriptions.Sum(s => s.ApprovedAmount) : 0d;
            }


            // MOH and other-insurer totals are shown negated, and null becomes 0, so an OHIPTotal
            // of 120 shows as -120. The approved variants apply the same sign, but only when
            // isApproved.
            result.TotalProposedMOH = -ocf.OHIPTotal ?? 0d;
            result.TotalProposedOther = -ocf.EHC12Total ?? 0d;
            result.TotalProposedTax = (ocf.GST ?? 0d) + (ocf.PST ?? 0d);
            result.TotalApprovedMOH = isApproved ? -(ocf.AOHIPTotal ?? 0d) : 0d;
            result.TotalApprovedOther = isApproved ? -(ocf.AEHC12Total ?? 0d) : 0d;
            result.TotalApprovedTax = isApproved ? (ocf.AGST ?? 0d) + (ocf.APST ?? 0d) : 0d;
            // The grand totals come straight from the stored Total and ATotal columns and are not
            // recomputed from the lines.
            result.TotalProposed = ocf.Total ?? 0d;
            result.TotalApproved = isApproved ? ocf.ATotal ?? 0d : 0d;

            #endregion

            return result;
        }

        #endregion


        #region Update and create routines

        /// <summary>
        /// Maps the reply status case-insensitively: "approved" or "responded" becomes Approved,
        /// "partially approved" becomes Partially Approved, and anything else becomes Not Approved.
        /// Not Approved clears approvedFlag, which zeroes every approved amount written below. A
        /// missing adjuster response date becomes today.
        /// </summary>
        private bool UpdateOcf18Reply(HcaiTableLineItem item, ArOCF18 reply)
        {
            string res;
            long docId = item.OCFID;
            DateTime replyDate = reply.Adjuster_Response_Date ?? DateTime.Today;
            bool approvedFlag = true;

            if (reply.Document_Status.ToLower() == "approved" || 
                reply.Document_Status.ToLower() == "responded")
            {
                res = "Approved";
            }
            else if (reply.Document_Status.ToLower() == "partially approved")
            {
                res = "Partially Approved";
            }
            else
            {
                res = "Not Approved";
                approvedFlag = false;
            }

            #region Reply info

            var doc = DbContext.OCF18.FirstOrDefault(d => d.ReportID == docId);
            var paper = doc?.PaperWork;

            // Exits before any field is touched, so a missing document or paperwork leaves the
            // database unchanged.
            if (doc == null || paper == null)
            {
                return false;
            }

            // Adjuster reply
            paper.ReplyDate = replyDate.Date;
            paper.ReportStatus = 2;
            // The result string chosen above is stored through ConvertRepliedAs; the approved
            // amount is the insurer's approved auto total, or 0 when not approved.
            paper.RepliedAs = ConvertRepliedAs(res);
            paper.ApprovedAmount = approvedFlag ? (double)reply.OCF18_InsurerTotals.AutoInsurerTotal_Approved : 0;
            paper.HCAIDocumentNumber = reply.HCAI_Document_Number;

            // Sent and due dates are filled from the submission date only when no sent date is
            // recorded yet, so an existing sent date is kept. The time goes through a 12-hour
            // "hh:mm:ss tt" string, so 14:05:30 becomes "02:05:30 PM". Parsing that string back
            // gives DueTime the current date with that time.
            if (paper.SentDate == null)
            {
                string time = reply.Submission_Date.ToString("hh:mm:ss tt");
                var dueDate = GetOcfDueDate(DocumentType.Bill, reply.Submission_Date, time);

                paper.DueDate = dueDate.Date;
                paper.DueTime = DateTime.Parse(time);
                paper.SentDate = reply.Submission_Date.Date;
            }

            foreach (var ga in reply.OCF18_NonSessionGA_ItemsApproved)
            {
                // The reply line's PMSGSKey is read as an integer and matched against ItemOrder. A
                // key that is empty or not a number becomes null. Reply lines with no matching
                // goods row are skipped.
                int? key = string.IsNullOrEmpty(ga.PMSGSKey) || !int.TryParse(ga.PMSGSKey, out var i) ? (int?)null : i;

                var query = DbContext.OCFGoodsAndServices
                    .FirstOrDefault(g => g.ReportID == docId && g.ItemOrder == key);

                if (query != null)
                {
                    // Rate, quantity and amount are zeroed when not approved. Each approved tax
                    // copies the proposed GST or PST only when the reply flags it Checked, and is
                    // 0 otherwise, whatever the approval. Reason codes are copied in every case.
                    query.aItemRate = approvedFlag ? (double)ga.LineCost : 0;
                    query.aItemQty = approvedFlag ? (int)ga.Approved_Count : 0;
                    query.aItemAmount = approvedFlag ? (double)ga.TotalLineCost : 0; 
                    query.aGST = ga.GST == FlagEnum.Checked ? query.GST : 0;
                    query.aPST = ga.PST == FlagEnum.Checked ? query.PST : 0;

                    query.aAdjusterReasonCode = ga.Reason.ReasonCode;
                    query.aAdjusterReasonCodeDesc = ga.Reason.ReasonCodeDesc;
                    query.aAdjusterReasonOtherCodeDesc = ga.Reason.OtherReasonCodeDesc;
                }
            }

            // Document-level approved totals come from the insurer totals block only for an
            // approved or partly approved reply; a Not Approved reply zeroes all six.
            if (approvedFlag)
            {
                doc.ASubtotal = (double)reply.OCF18_InsurerTotals.SubTotal_Approved;
                doc.AOHIPTotal = (double)reply.OCF18_InsurerTotals.MOH.LineCost;
                doc.AEHC12Total = (double)reply.OCF18_InsurerTotals.OtherInsurers.LineCost;
                doc.AGST = (double)reply.OCF18_InsurerTotals.GST.LineCost;
                doc.APST = (double)reply.OCF18_InsurerTotals.PST.LineCost;
                doc.ATotal = (double)reply.OCF18_InsurerTotals.AutoInsurerTotal_Approved;
            }
            else
            {
                // Adjuster approved nothing
                doc.ASubtotal = 0;
                doc.AOHIPTotal = 0;
                doc.AEHC12Total = 0;
                doc.AGST = 0;
                doc.APST = 0;
                doc.ATotal = 0;
            }

            // The reason codes for MOH, other insurers, GST and PST are stored even for a Not
            // Approved reply, since they can explain the refusal.
            doc.MOHTotalApprovedReasonCode = reply.OCF18_InsurerTotals.MOH.Reason.ReasonCode;
            doc.MOHTotalApprovedReasonCodeDesc = reply.OCF18_InsurerTotals.MOH.Reason.ReasonCodeDesc;
            doc.MOHTotalApprovedReasonCodeDescOther = reply.OCF18_InsurerTotals.MOH.Reason.OtherReasonCodeDesc;

            doc.AEHC12TotalApprovedReasonCode = reply.OCF18_InsurerTotals.OtherInsurers.Reason.ReasonCode;
            doc.AEHC12TotalApprovedReasonCodeDesc = reply.OCF18_InsurerTotals.OtherInsurers.Reason.ReasonCodeDesc;
            doc.AEHC12TotalApprovedReasonCodeDescOther = reply.OCF18_InsurerTotals.OtherInsurers.Reason.OtherReasonCodeDesc;

            doc.AGSTApprovedReasonCode = reply.OCF18_InsurerTotals.GST.Reason.ReasonCode;
            doc.AGSTApprovedReasonCodeDesc = reply.OCF18_InsurerTotals.GST.Reason.ReasonCodeDesc;
            doc.AGSTApprovedReasonCodeDescOther = reply.OCF18_InsurerTotals.GST.Reason.OtherReasonCodeDesc;

            doc.APSTApprovedReasonCode = reply.OCF18_InsurerTotals.PST.Reason.ReasonCode;
            doc.APSTApprovedReasonCodeDesc = reply.OCF18_InsurerTotals.PST.Reason.ReasonCodeDesc;
            doc.APSTApprovedReasonCodeDescOther = reply.OCF18_InsurerTotals.PST.Reason.OtherReasonCodeDesc;

            doc.ATotalCount = approvedFlag ? reply.OCF18_InsurerTotals.TotalCount_Approved : 0;

            doc.SigningAdjuster_Date = reply.Adjuster_Response_Date;
            doc.SigningAdjuster_FirstName = reply.SigningAdjuster_FirstName;
            doc.SigningAdjuster_LastName = reply.SigningAdjuster_LastName;
            doc.aAdjusterResponseExplanation = reply.OCF18_ProposedGoodsAndServices_AdjusterResponseExplanation;
            doc.NameOfAdjusterOnPDF = reply.NameOfAdjusterOnPDF;
            doc.InsurerSignature_ApplicantSignatureWaived = reply.OCF18_InsurerSignature_ApplicantSignatureWaived == FlagEnum.Checked;

            #endregion

            // One SaveChanges persists the paperwork, line and document edits together.
            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Undoes a reply: approved fields go back to null, not 0, which keeps them apart from the
        /// zeros SetOcf18NotApproved writes. Without an HCAI number the status becomes 0 and the
        /// sent and due dates are cleared; with one the status becomes 1 and the dates are kept.
        /// </summary>
        private bool ResetOcf18Adj(long docId, string hcaiNumber)
        {
            var doc = DbContext.OCF18.FirstOrDefault(d => d.ReportID == docId);
            var paper = doc?.PaperWork;

            if (doc == null || paper == null)
            {
                return false;
            }

            paper.ReplyDate = null;
            paper.ReportStatus = (short)(String.IsNullOrEmpty(hcaiNumber) ? 0 : 1);

            paper.RepliedAs = string.Empty;
            paper.HCAIDocumentNumber = hcaiNumber;
            paper.ApprovedAmount = null;

            if (string.IsNullOrEmpty(hcaiNumber))
            {
                paper.DueDate = null;
                paper.DueTime = null;
                paper.SentDate = null;
            }

            // Walks the document's own goods and services rows, so every line loses its approved
            // values and reasons.
            foreach (var ga in doc.OCFGoodsAndServices)
            {
                ga.aItemRate = null;
                ga.aItemQty = null;
                ga.aItemAmount = null;

                ga.aGST = null;
                ga.aPST = null;

                ga.aAdjusterReasonCode = null;
                ga.aAdjusterReasonCodeDesc = null;
                ga.aAdjusterReasonOtherCodeDesc = null;
            }

            doc.ASubtotal = null;
            doc.AOHIPTotal = null;
            doc.AEHC12Total = null;
            doc.AGST = null;
            doc.APST = null;
            doc.ATotal = null;

            doc.MOHTotalApprovedReasonCode = null;
            doc.MOHTotalApprovedReasonCodeDesc = null;
            doc.MOHTotalApprovedReasonCodeDescOther = null;

            doc.AEHC12TotalApprovedReasonCode = null;
            doc.AEHC12TotalApprovedReasonCodeDesc = null;
            doc.AEHC12TotalApprovedReasonCodeDescOther = null;

            doc.AGSTApprovedReasonCode = null;
            doc.AGSTApprovedReasonCodeDesc = null;
            doc.AGSTApprovedReasonCodeDescOther = null;

            doc.APSTApprovedReasonCode = null;
            doc.APSTApprovedReasonCodeDesc = null;
            doc.APSTApprovedReasonCodeDescOther = null;

            doc.ATotalCount = null;

            doc.SigningAdjuster_Date = null;
            doc.SigningAdjuster_FirstName = null;
            doc.SigningAdjuster_LastName = null;
            doc.aAdjusterResponseExplanation = null;
            doc.NameOfAdjusterOnPDF = null;

            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Writes a Not Approved reply with no reply data from the insurer. It sets status 2, an
        /// approved amount of 0, zeroed line and document totals, and empty reason strings, the
        /// same pattern UpdateOcf18Reply writes for Not Approved.
        /// </summary>
        private bool SetOcf18NotApproved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var doc = DbContext.OCF18.FirstOrDefault(d => d.ReportID == docId);
            var paper = doc?.PaperWork;

            if (doc == null || paper == null)
            {
                return false;
            }

            #region Reply info

            // Adjuster reply
            paper.ReplyDate = adjReplyDate.Date;
            paper.ReportStatus = 2;
            paper.RepliedAs = "Not Approved";
            paper.ApprovedAmount = 0;
            paper.HCAIDocumentNumber = hcaiNumber;

            if (paper.SentDate == null)
            {
                // Like UpdateOcf18Reply, this fills sent and due dates only when no sent date
                // exists, but here it uses the adjuster reply date in place of a submission date.
                string time = adjReplyDate.ToString("hh:mm:ss tt");
                var dueDate = GetOcfDueDate(DocumentType.Bill, adjReplyDate, time);

                paper.DueDate = dueDate.Date;
                paper.DueTime = DateTime.Parse(time);
                paper.SentDate = adjReplyDate.Date;
            }

            foreach (var ga in doc.OCFGoodsAndServices)
            {
                ga.aItemRate = 0;
                ga.aItemQty = 0;
                ga.aItemAmount = 0;

                ga.aGST = 0;
                ga.aPST = 0;

                ga.aAdjusterReasonCode = string.Empty;
                ga.aAdjusterReasonCodeDesc = string.Empty;
                ga.aAdjusterReasonOtherCodeDesc = string.Empty;
            }


            doc.ASubtotal = 0;

            doc.AOHIPTotal = 0;
            doc.AEHC12Total = 0;
            doc.AGST = 0;
            doc.APST = 0;
            doc.ATotal = 0;

            doc.MOHTotalApprovedReasonCode = string.Empty;
            doc.MOHTotalApprovedReasonCodeDesc = string.Empty;
            doc.MOHTotalApprovedReasonCodeDescOther = string.Empty;

            doc.AEHC12TotalApprovedReasonCode = string.Empty;
            doc.AEHC12TotalApprovedReasonCodeDesc = string.Empty;
            doc.AEHC12TotalApprovedReasonCodeDescOther = string.Empty;

            doc.AGSTApprovedReasonCode = string.Empty;
            doc.AGSTApprovedReasonCodeDesc = string.Empty;
            doc.AGSTApprovedReasonCodeDescOther = string.Empty;

            doc.APSTApprovedReasonCode = string.Empty;
            doc.APSTApprovedReasonCodeDesc = string.Empty;
            doc.APSTApprovedReasonCodeDescOther = string.Empty;

            doc.ATotalCount = 0;
            // There is no reply to take signer details from, so the signer is the document's own
            // adjuster, MVAA, dated today, and the PDF name is that adjuster's first and last
            // name.
            doc.SigningAdjuster_Date = DateTime.Now.Date;
            doc.SigningAdjuster_FirstName = doc.MVAAFirstName;
            doc.SigningAdjuster_LastName = doc.MVAALastName;
            doc.aAdjusterResponseExplanation = string.Empty;

            doc.NameOfAdjusterOnPDF = doc.MVAAFirstName + " " + doc.MVAALastName;

            #endregion

            // Saves all the zeroed fields in one call before reporting success.
            DbContext.SaveChanges();

            return true;
        }

        #endregion

    }
}
