/*
 * Records a reply to an invoice, either approved or not approved, across two rows that share the
 * invoice id, and builds the report model for an OCF23 plan. SetOcf21CNotApproved and
 * SetOcf21CApproved each load the InvoceGeneralInfoes and MVAInvoices rows for the id and give up
 * with false if either is missing. Each then stamps the reply, status and HCAI number and writes
 * the approved figures: zeros in one case, copied and computed totals in the other. Everything is
 * persisted with one SaveChanges on the shared DbContext. ReadDocOcf23 turns a table line item and
 * its OCF23 row into a ReportOcf23, and GetProviderByLetterOcf23 maps a provider slot letter to a
 * display entry.
 */
using Client.Base.Models;
using Pelterel.HcaiPms.Client.Enums;
using Hcai.Models;
using Hcai.Report.Model;
using Veldenia.Models;
using System;
using System.Linq;
using Client.Base;


namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        /// <summary>
        /// Marks the invoice as replied "Not Approved" and zeroes every approved amount, reason and
        /// item line, returning false without saving when either the general-info row or the MVA
        /// row for docId is absent.
        /// </summary>
        private bool SetOcf21CNotApproved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var ins = DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);
            var adj = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);
            // Both rows are edited together, so the method stops before changing anything unless
            // both exist.
            if (ins == null || adj == null)
            {
                return false;
            }


            ins.InvoiceReplyDate = adjReplyDate;
            ins.RepliedAs = "Not Approved";
            ins.ApprovedAmt = 0;
            ins.InvoiceStatus = (short)HcaiStatus.Documentended;
            // An existing sent date is kept; only a missing one is back-filled, with the time of
            // day dropped from the reply date.
            if (ins.InvoiceSentDate == null)
            {
                ins.InvoiceSentDate = adjReplyDate.Date;
            }

            adj.HCAIDocumentNumber = hcaiNumber;

            // Approved, debit, insurer-total, tax and subtotal fields are all reset, so values
            // from an earlier approval cannot linger on a refusal.
            adj.MOHTotalApprovedLineCost = 0;
            adj.MOHTotalApprovedReasonCode = string.Empty;
            adj.MOHTotalApprovedReasonCodeDesc = string.Empty;
            adj.MOHTotalApprovedReasonCodeDescOther = string.Empty;
            adj.EHC1TotalApprovedLineCost = 0;
            adj.EHC1TotalApprovedReasonCode = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDesc = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDescOther = string.Empty;
            adj.EHC2TotalApprovedLineCost = 0;
            adj.EHC2TotalApprovedReasonCode = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDesc = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDescOther = string.Empty;


            adj.MOHTotalApprovedLineCost_Debit = 0;
            adj.MOHTotalApprovedReasonCode_Debit = string.Empty;
            adj.MOHTotalApprovedReasonCodeDesc_Debit = string.Empty;
            adj.MOHTotalApprovedReasonCodeDescOther_Debit = string.Empty;
            adj.EHC1TotalApprovedLineCost_Debit = 0;
            adj.EHC1TotalApprovedReasonCode_Debit = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDesc_Debit = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDescOther_Debit = string.Empty;
            adj.EHC2TotalApprovedLineCost_Debit = 0;
            adj.EHC2TotalApprovedReasonCode_Debit = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDesc_Debit = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDescOther_Debit = string.Empty;


            adj.InsurerTotalMOHApproved = 0;
            adj.InsurerTotalEHC12Approved = 0;
            adj.AutoInsurerTotalApproved = 0;


            adj.GSTApprovedLineCost = 0;
            adj.GSTApprovedReasonCode = string.Empty;
            adj.GSTApprovedReasonCodeDesc = string.Empty;
            adj.GSTApprovedReasonCodeDescOther = string.Empty;
            adj.PSTApprovedLineCost = 0;
            adj.PSTApprovedReasonCode = string.Empty;
            adj.PSTApprovedReasonCodeDesc = string.Empty;
            adj.PSTApprovedReasonCodeDescOther = string.Empty;

            adj.SubtotalGSApproved = 0;
            adj.TotalInteresedApproved = 0;
            adj.SubTotalOtherGS = 0;

            adj.AReimbursable_AdjusterResponseExplanation = string.Empty;
            adj.AOtherInsuranceAmounts_AdjusterResponseExplanation = string.Empty;
            adj.AClaimFormReceived = string.Empty;
            adj.AClaimFormReceivedDate = string.Empty;
            // String concatenation turns a null adjuster name part into an empty string, so two
            // missing names give a single space rather than an error.
            adj.ApprovedByOnPDF = adj.IIAdjFirstName + " " + adj.IIAdjLastName;

            // When CIDOL is set the flag becomes NotAssigned, which shuts out items whose
            // ItemVCForShow is 3; with CIDOL null those items are reset too.
            var isAutoIns = adj.CIDOL != null ? PAFTypeEnum.NotAssigned : PAFTypeEnum.AutoInsuranceAct;

            foreach (var d in ins.InvoiceItemDetails)
            {
                // Only items with ItemVCForShow 2, or 3 under the condition above, are zeroed;
                // every other item keeps its adjuster values.
                if (!(d.ItemVCForShow == 2 || (d.ItemVCForShow == 3 && isAutoIns != PAFTypeEnum.NotAssigned)))
                    continue;

                d.aItemRate = 0;
                d.aItemQty = 0;
                d.aItemAmount = 0;
                d.aGST = 0;
                d.aPST = 0;

                d.aAdjusterReasonCode = string.Empty;
                d.aAdjusterReasonCodeDesc = string.Empty;
                d.aAdjusterReasonOtherCodeDesc = string.Empty;
            }
            // One save writes the general row, the MVA row and the touched item details together.
            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Marks the invoice "Approved", copies each eligible item's proposed values into its
        /// approved fields, derives the insurer totals, and stores the grand total in both
        /// AutoInsurerTotalApproved and ApprovedAmt.
        /// </summary>
        private bool SetOcf21CApproved(long docId, string hcaiNumber, DateTime adjReplyDate)
        {
            var ins = DbContext.InvoceGeneralInfoes.FirstOrDefault(d => d.InvoiceID == docId);
            var adj = DbContext.MVAInvoices.FirstOrDefault(d => d.InvoiceID == docId);
            if (ins == null || adj == null)
            {
                return false;
            }

            ins.InvoiceReplyDate = adjReplyDate;
            ins.RepliedAs = "Approved";
            ins.InvoiceStatus = (short)HcaiStatus.Documentended;
            if (ins.InvoiceSentDate == null)
            {
                ins.InvoiceSentDate = adjReplyDate.Date;
            }

            adj.HCAIDocumentNumber = hcaiNumber;
            double aItemQtyTotal = 0, subTotalGs = 0;

            var isAutoIns = adj.CIDOL != null ? PAFTypeEnum.NotAssigned : PAFTypeEnum.AutoInsuranceAct;

            foreach (var d in ins.InvoiceItemDetails)
            {
                // Uses the same item filter as the not-approved path, so both paths touch the same
                // set of lines.
                if (!(d.ItemVCForShow == 2 || (d.ItemVCForShow == 3 && isAutoIns != PAFTypeEnum.NotAssigned)))
                    continue;

                d.aItemRate = d.ItemRate;
                d.aItemQty = d.ItemQty;
                d.aItemAmount = d.ItemAmount;
                d.aGST = d.GST;
                d.aPST = d.PST;

                d.aAdjusterReasonCode = string.Empty;
                d.aAdjusterReasonCodeDesc = string.Empty;
                d.aAdjusterReasonOtherCodeDesc = string.Empty;

                // A null quantity or amount counts as zero; subTotalGs becomes the approved
                // goods-and-services subtotal saved below.
                aItemQtyTotal += d.ItemQty ?? 0;
                subTotalGs += d.ItemAmount ?? 0;
            }

            double ohipApprovedItems = 0,
                ehc1ApprovedItems = 0,
                ehc2ApprovedItems = 0;
            double ohipApprovedItemsDebit = 0,
                ehc1ApprovedItemsDebit = 0,
                ehc2ApprovedItemsDebit = 0,
                insurerTotalHacApproved, insurerTotalEHC12Approved,
                gstApproved, pstApproved,
                totalInterestApproved, totalApproved;

            // The refused flag decides whether the plain OHIP/EHC amounts are added, while the
            // debit amounts are added regardless of it.
            var isRefused = adj.IsAmountRefused == (byte)EnumRefusedByP.Refused;

            // All OHIP and EHC sums stay zero unless qEHC is Yes; the OHIP sums also need qOHIP to
            // be Yes.
            if (adj.qEHC == (int)PAFTypeEnum.Yes)
            {
                if (adj.qOHIP == (int)PAFTypeEnum.Yes)
                {
                    if (isRefused)
                    {
                        ohipApprovedItems += adj.OHIPChiro ?? 0;
                        ohipApprovedItems += adj.OHIPPhysio ?? 0;
                        ohipApprovedItems += adj.OHIPMassage ?? 0;
                        ohipApprovedItems += adj.OHIPX ?? 0;
                    }

                    ohipApprovedItemsDebit += adj.OHIPChiro_Debit ?? 0;
                    ohipApprovedItemsDebit += adj.OHIPPhysio_Debit ?? 0;
                    ohipApprovedItemsDebit += adj.OHIPMassage_Debit ?? 0;
                    ohipApprovedItemsDebit += adj.OHIPX_Debit ?? 0;
                }

                // Example: refused, EHC1Chiro 100, EHC1Physio 50, EHC1Chiro_Debit 30 gives
                // ehc1ApprovedItems 150, debit 30 and, after subtraction below, 120.
                if (isRefused)
                {
                    ehc1ApprovedItems += adj.EHC1Chiro ?? 0;
                    ehc1ApprovedItems += adj.EHC1Physio ?? 0;
                    ehc1ApprovedItems += adj.EHC1Massage ?? 0;
                    ehc1ApprovedItems += adj.EHC1X ?? 0;
                }

                ehc1ApprovedItemsDebit += adj.EHC1Chiro_Debit ?? 0;
                ehc1ApprovedItemsDebit += adj.EHC1Physio_Debit ?? 0;
                ehc1ApprovedItemsDebit += adj.EHC1Massage_Debit ?? 0;
                ehc1ApprovedItemsDebit += adj.EHC1X_Debit ?? 0;

                if (isRefused)
                {
                    ehc2ApprovedItems += adj.EHC2Chiro ?? 0;
                    ehc2ApprovedItems += adj.EHC2Physio ?? 0;
                    ehc2ApprovedItems += adj.EHC2Massage ?? 0;
                    ehc2ApprovedItems += adj.EHC2X ?? 0;
                }

                ehc2ApprovedItemsDebit += adj.EHC2Chiro_Debit ?? 0;
                ehc2ApprovedItemsDebit += adj.EHC2Physio_Debit ?? 0;
                ehc2ApprovedItemsDebit += adj.EHC2Massage_Debit ?? 0;
                ehc2ApprovedItemsDebit += adj.EHC2X_Debit ?? 0;
            }

            // Each net is the plain sum minus the debit sum; unlike the two EHC nets, the OHIP net
            // is not passed through RoundTo.
            insurerTotalHacApproved = ohipApprovedItems - ohipApprovedItemsDebit;
            insurerTotalEHC12Approved = (ehc1ApprovedItems - ehc1ApprovedItemsDebit).RoundTo(2, MidpointRounding.ToEven);
            var insurerEHCApproved = (ehc2ApprovedItems - ehc2ApprovedItemsDebit).RoundTo(2, MidpointRounding.ToEven);
            gstApproved = ins.InvoiceGST ?? 0;
            // Despite its name, pstApproved holds GST plus PST, for example 5 + 8 = 13, and that
            // combined tax is what enters the total.
            pstApproved = (gstApproved + (ins.InvoicePST ?? 0)).RoundTo(2, MidpointRounding.ToEven);
            totalInterestApproved = ins.Interest ?? 0;

            var totalEHCApproved =
                (insurerTotalHacApproved + insurerTotalEHC12Approved + insurerEHCApproved).RoundTo(2,
                    MidpointRounding.ToEven);
            // Example: subTotalGs 200, taxes 13, interest 0 and EHC nets 120 give totalApproved
            // 333, rounded to two places with ToEven midpoint handling.
            totalApproved = (subTotalGs + pstApproved + totalInterestApproved + totalEHCApproved).RoundTo(2,
                MidpointRounding.ToEven);

            adj.MOHTotalApprovedLineCost = ohipApprovedItems;
            adj.MOHTotalApprovedReasonCode = string.Empty;
            adj.MOHTotalApprovedReasonCodeDesc = string.Empty;
            adj.MOHTotalApprovedReasonCodeDescOther = string.Empty;
            adj.EHC1TotalApprovedLineCost = ehc1ApprovedItems;
            adj.EHC1TotalApprovedReasonCode = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDesc = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDescOther = string.Empty;
            adj.EHC2TotalApprovedLineCost = ehc2ApprovedItems;
            adj.EHC2TotalApprovedReasonCode = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDesc = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDescOther = string.Empty;
         
            adj.MOHTotalApprovedLineCost_Debit = ohipApprovedItemsDebit;
            adj.MOHTotalApprovedReasonCode_Debit = string.Empty;
            adj.MOHTotalApprovedReasonCodeDesc_Debit = string.Empty;
            adj.MOHTotalApprovedReasonCodeDescOther_Debit = string.Empty;
            adj.EHC1TotalApprovedLineCost_Debit = ehc1ApprovedItemsDebit;
            adj.EHC1TotalApprovedReasonCode_Debit = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDesc_Debit = string.Empty;
            adj.EHC1TotalApprovedReasonCodeDescOther_Debit = string.Empty;
            adj.EHC2TotalApprovedLineCost_Debit = ehc2ApprovedItemsDebit;
            adj.EHC2TotalApprovedReasonCode_Debit = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDesc_Debit = string.Empty;
            adj.EHC2TotalApprovedReasonCodeDescOther_Debit = string.Empty;
        


            adj.InsurerTotalMOHApproved = insurerTotalHacApproved;
            // The stored EHC12 figure combines the EHC1 and EHC2 nets, so it differs from the
            // local insurerTotalEHC12Approved, which is EHC1 only.
            adj.InsurerTotalEHC12Approved = (insurerTotalEHC12Approved + insurerEHCApproved).RoundTo(2, MidpointRounding.ToEven);
            adj.AutoInsurerTotalApproved = totalApproved;
        

            // GST and PST are stored separately from the invoice values, while the total above
            // used their combined sum.
            adj.GSTApprovedLineCost = ins.InvoiceGST ?? 0;
            adj.GSTApprovedReasonCode = string.Empty;
            adj.GSTApprovedReasonCodeDesc = string.Empty;
            adj.GSTApprovedReasonCodeDescOther = string.Empty;
            adj.PSTApprovedLineCost = ins.InvoicePST ?? 0;
            adj.PSTApprovedReasonCode = string.Empty;
            adj.PSTApprovedReasonCodeDesc = string.Empty;
            adj.PSTApprovedReasonCodeDescOther = string.Empty;

            adj.SubtotalGSApproved = subTotalGs;
            adj.TotalInteresedApproved = totalInterestApproved;
            adj.SubTotalOtherGS = 0;

            adj.AReimbursable_AdjusterResponseExplanation = string.Empty;
            adj.AOtherInsuranceAmounts_AdjusterResponseExplanation = string.Empty;
            adj.AClaimFormReceived = string.Empty;
            adj.AClaimFormReceivedDate = string.Empty;
            adj.ApprovedByOnPDF = adj.IIAdjFirstName + " " + adj.IIAdjLastName;

            // The header's approved amount is kept equal to AutoInsurerTotalApproved so both rows
            // report the same total.
            ins.ApprovedAmt = totalApproved;
            DbContext.SaveChanges();

            return true;
        }

        /// <summary>
        /// Picks the name, type and registration number for slot A, B, C or D; any other letter
        /// leaves the name empty and returns a provider carrying only the letter.
        /// </summary>
        private Report.Model.Common.RefProvider GetProviderByLetterOcf23(OCF23 ocf, string letter)
        {
            var name = string.Empty;
            var collage = string.Empty;
            var regNo = string.Empty;
            switch (letter)
            {
                case "A":
                    name = ocf.AProviderName;
                    // A null type becomes empty, so a named provider without a type is shown with
                    // "()" after the name.
                    collage = ocf.AType ?? string.Empty;
                    regNo = ocf.ANumber;
                    break;
                case "B":
                    name = ocf.BProviderName;
                    collage = ocf.BType ?? string.Empty;
                    regNo = ocf.BNumber;
                    break;
                case "C":
                    name = ocf.CProviderName;
                    collage = ocf.CType ?? string.Empty;
                    regNo = ocf.CNumber;
                    break;
                case "D":
                    name = ocf.DProviderName;
                    collage = ocf.DType ?? string.Empty;
                    regNo = ocf.DNumber;
                    break;
            }


            var provider = new Report.Model.Common.RefProvider() { Letter = letter };
            // FullName is set only when a name exists; it is the name, the type in parentheses,
            // then whatever ProviderCollageRegSuffix returns for these three values.
            if (!string.IsNullOrEmpty(name))
            {
                var collegeName = ProviderCollageRegSuffix(name, collage, regNo);
                provider.FullName = name + $" ({collage})" + collegeName;
            }


            return provider;
        }

        /// <summary>
        /// Builds the OCF23 report model for a table line item, returning null when no OCF23 row
        /// has that item's OCFID as ReportID.
        /// </summary>
        private Report.Model.Ocf23.ReportOcf23 ReadDocOcf23(HcaiTableLineItem ocfItem)
        {


            var ocf = DbContext.OCF23.FirstOrDefault(d => d.ReportID == ocfItem.OCFID);

            if (ocf == null)
                return null;

            // Approved subtotals and totals are shown only for the two approved statuses; any
            // other status reports them as 0.
            var canTypeOff = ocfItem.OCFStatus == (int)HcaiStatus.DocumentApproved ||
                             ocfItem.OCFStatus == (int)HcaiStatus.DocumentApprovedwithchanges;
            var model = new Report.Model.Ocf23.ReportOcf23
            {
                DocId = ocfItem.OCFID,
                OcfType = ocfItem.OCFType,
                OcfStatusId = ocfItem.OCFStatus,
                OcfStatus = ((HcaiStatus)ocfItem.OCFStatus).ToName(),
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
                ApplicantName = ocf.CIFirstName + (!string.IsNullOrEmpty(ocf.CIMiddleName) ? $" {ocf.CIMiddleName}" : string.Empty) + " " + ocf.CILastName,
                AdjusterName = ocf.MVAAFirstName + ' ' + ocf.MVAALastName,
                InsurerCompany = ocf.MVAInsName,
                ApplicantClaim = ocf.CIClaimNo,
                ApplicantPolicy = ocf.CIPolicyNo,
                DateofLoss = ocf.CIDOA,
                PlanReference = $"{ocfItem.OCFType}-{ocfItem.PlanNo}"
            };

            var staffT = DbContext.StaffTypes.FirstOrDefault(s => s.Occupation == ocf.SHPOccupation);

            // Commas are stripped from the provider name, and the staff type's MVA code is
            // preferred over the raw occupation, e.g. "Name, First" with code PT and college
            // number 123 gives "Name First (PT), Reg # 123".
            model.ProviderName = ocf.SHPName.Replace(",", "") + " (" + (staffT?.MVACode ?? ocf.SHPOccupation) + "), Reg # " + ocf.SHPCollegeNo;
            model.SignProviderName = model.ProviderName;
            model.SignProviderCollageRegNo = ocf.SHPCollegeNo;

            // Each of the three plan items is added only when its description is non-empty; the
            // third takes its category name from PAFItem3ID instead of a fixed label.
            if (!string.IsNullOrEmpty(ocf.PAFItem1Description))
            {
                model.Categories.Add(new Report.Model.Ocf23.CategoryInfo
                {
                    Name = "MIG (Identity which Guideline is applicable)",
                    Description = ocf.PAFItem1Description,
                    EstimatedFee = ConvertStrToDouble(ocf.PAFItem1EstimatedFee),
                    MaxFee = ConvertStrToDouble(ocf.PAFItem1MaxFee)
                });
            }

            if (!string.IsNullOrEmpty(ocf.PAFItem2Description))
            {
                model.Categories.Add(new Report.Model.Ocf23.CategoryInfo
                {
                    Name = "Supplementary Goods & Services",
                    Description = ocf.PAFItem2Description,
                    EstimatedFee = ConvertStrToDouble(ocf.PAFItem2EstimatedFee),
                    MaxFee = ConvertStrToDouble(ocf.PAFItem2MaxFee)
                });
            }

            if (!string.IsNullOrEmpty(ocf.PAFItem3Description))
            {
                model.Categories.Add(new Report.Model.Ocf23.CategoryInfo
                {
                    Name = ocf.PAFItem3ID,
                    Description = ocf.PAFItem3Description,
                    EstimatedFee = ConvertStrToDouble(ocf.PAFItem3EstimatedFee),
                    MaxFee = ConvertStrToDouble(ocf.PAFItem3MaxFee)
                });
            }

            // Supplementary goods and services for this report, in ItemOrder order, become the
            // OtherServices lines.
            var otherServices = DbContext.OCFGoodsAndServices
                .Where(g => g.ReportID == ocfItem.OCFID && g.ItemVCForShow == (int)PAFItemTypeEnum_OCF23.Supplementary)
                .OrderBy(g => g.ItemOrder);
            foreach (var s in otherServices)
            {
                var g = new Report.Model.Ocf23.OtherServicesInfo();
                g.ItemOrder = s.ItemOrder ?? 0;
                g.Code = s.ItemServiceCode;
                g.Description = s.ItemDescription;
                // An item type starting with the "Select a view" placeholder text is shown as
                // empty.
                g.Views = !s.ItemType.StartsWith("Select a view") ? s.ItemType : string.Empty;
                // These rows carry a single amount, so it fills both the maximum and the estimated
                // fee.
                g.MaxFee = s.ItemAmount ?? 0;
                g.EstimatedFee = s.ItemAmount ?? 0;
                model.OtherServices.Add(g);
            }


            // Example: categories with max fees 500 and 100 plus one other service at 40 give a
            // pre-approved max subtotal of 640.
            model.PreApprovedSubtotalMaxFee =
                (model.OtherServices.Any() ? model.OtherServices.Sum(g => g.MaxFee) : 0)
                + (model.Categories.Any() ? model.Categories.Sum(g => g.MaxFee) : 0);

            model.PreApprovedSubtotalEstimatedFee =
                (model.OtherServices.Any() ? model.OtherServices.Sum(g => g.EstimatedFee) : 0)
                + (model.Categories.Any() ? model.Categories.Sum(g => g.EstimatedFee) : 0);

            // Proposed figures come straight from the OCF23 row, with SubtotalPAFE parsed from
            // text through ConvertStrToDouble and missing numbers read as 0.
            model.SubtotalOtherGsProposed = ocf.SubtotalSG ?? 0;
            model.PreApprovedSubtotalProposed = ConvertStrToDouble(ocf.SubtotalPAFE);
            model.PreApprovedSubtotalApproved = canTypeOff ? ocf.ASubtotalPreApproved ?? 0 : 0;

            model.TotalProposed = ocf.Total ?? 0;
            model.TotalApproved = canTypeOff ? ocf.ATotal ?? 0 : 0;

            return model;
        }
    }
}
