/*
 * Builds the report model for one invoice document from database rows, or returns null when the
 * invoice row or its general info is missing. Header fields come from the line item and the
 * invoice, the linked plan's status comes from its last recorded HCAI status, and up to six
 * referral providers are collected. Invoice item lines are split by a display flag into block
 * entries and service lines, and remaining quantities for service lines come from plan billing
 * info. Location amounts, subtotals and grand totals are then summed, with every approved figure
 * forced to zero or empty unless the status is Approved or ApprovedAsAmended.
 */
using System;
using System.Linq;
using Veldenia.Models;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        /// <summary>
        /// Reads through the class's shared DbContext and returns null when there is no invoice
        /// whose InvoiceID equals the item's OCFID, or when that invoice has no general info.
        /// </summary>
        private Hcai.Report.Model.Ocf21c.ReportOcf21c ReadDocOcf21C(Hcai.Models.HcaiTableLineItem ocfItem)
        {
            var mva = (from p in DbContext.MVAInvoices
                        where p.InvoiceID == ocfItem.OCFID
                        select p).FirstOrDefault();
            // The null-conditional covers both a missing row and missing general info. Later lines
            // read mva.InvoceGeneralInfo without a guard, so this early return must stay ahead of
            // them.
            if (mva?.InvoceGeneralInfo == null)
            {
                return null;
            }

            // This flag gates every approved value below; any other status, such as a pending one,
            // yields zero approved amounts and an empty approved tax.
            bool isApproved = ocfItem.OCFStatus == (short)Pelterel.HcaiPms.Client.Enums.HcaiStatus.Approved || ocfItem.OCFStatus == (short)Pelterel.HcaiPms.Client.Enums.HcaiStatus.ApprovedAsAmended;
            // SentDate falls back to DateTime.MinValue, ClinicName uses the first Business_Center
            // row or "Unknown" when there is no row or no name, and DaysDelayed stays null when
            // NumberOfDays is null.
            Hcai.Report.Model.Ocf21c.ReportOcf21c result = new Hcai.Report.Model.Ocf21c.ReportOcf21c
            {
                DocId = ocfItem.OCFID,
                OcfType = ocfItem.OCFType,
                OcfStatusId = ocfItem.OCFStatus,
                OcfStatus = Pelterel.HcaiPms.Client.Enums.HcaiStatusHelper.ToName((Pelterel.HcaiPms.Client.Enums.HcaiStatus)ocfItem.OCFStatus),
                StatusDate = ocfItem.StatusDate,
                SentDate = mva.InvoceGeneralInfo.InvoiceSentDate ?? DateTime.MinValue,
                LockStatus = ocfItem.LockStatus,
                DocumentDate = ocfItem.DocumentDate,
                ClinicName = DbContext.Business_Center.FirstOrDefault()?.BusinessName ?? "Unknown",
                Error = ocfItem.ErrorMsg,
                DaysDelayed = ocfItem.NumberOfDays?.ToString(),
                HcaiDocumentNumber = ocfItem.HCAINumber,
                Category = GetCategory(mva.InvoceGeneralInfo.CategoryID)
            };
            result.CaseId = ocfItem.CaseID;
            // The middle name and its space are added only when it is non-empty: "Ann", "", "Lee"
            // gives "Ann Lee", while "Ann", "B", "Lee" gives "Ann B Lee".
            result.ApplicantName = mva.CIFirstName + (!string.IsNullOrEmpty(mva.CIMiddleName) ? " " + mva.CIMiddleName : string.Empty) + " " + mva.CILastName;
            result.AdjusterName = mva.IIAdjFirstName + " " + mva.IIAdjLastName;
            result.InsurerCompany = mva.IIName;
            result.ApplicantClaim = mva.CIClaimNo;
            result.ApplicantPolicy = mva.CIPolicyNo;
            result.DateofLoss = mva.CIDOL;
            result.PlanReference = MakePlanReference(mva.PlanType, mva.PlanNumber);
            // Comments wins when it is non-empty; otherwise AdditionalComments is used, even if
            // that is also empty or null.
            result.EobComments = (!string.IsNullOrEmpty(mva.Comments) ? mva.Comments : mva.AdditionalComments);

            // The plan's paperwork is looked up only when the invoice has a ReportID; without it
            // the plan status fields keep their defaults.
            var paperWork = (mva.ReportID == null ? null : DbContext.PaperWorks.FirstOrDefault(p => p.ReportID == mva.ReportID));

            if (paperWork != null)
            {
                // The document type is parsed from the paperwork's ReportType. When no status is
                // found, the cast below falls back to the enum value 1.
                var status = LastHcaiStatus((long)mva.ReportID.Value, Pelterel.HcaiPms.Client.Enums.DocumentTypeHelper.FromString(paperWork.ReportType));
                Pelterel.HcaiPms.Client.Enums.HcaiStatus hcaiStatus = (Pelterel.HcaiPms.Client.Enums.HcaiStatus)(status?.OCFStatus ?? 1);
                result.PlanOcfStatus = Pelterel.HcaiPms.Client.Enums.HcaiStatusHelper.ToName(hcaiStatus);
                result.PlanStatus = (int)hcaiStatus;
                // This relies on enum order: any status numerically at or after ForResponse counts
                // as actual.
                result.PlanIsActual = (int)result.PlanStatus >= (int)Pelterel.HcaiPms.Client.Enums.HcaiStatus.ForResponse;
            }

            // Loops over the letters A through F inclusive, six lookups in all. A null provider or
            // one with an empty FullName is skipped, so RefProviders can hold fewer than six
            // entries.
            for (char t = 'A'; t <= 'F'; t = (char)(t + 1))
            {
                Hcai.Report.Model.Common.RefProvider provider = GetProviderByLetterOcf21(mva, t.ToString());

                if (!string.IsNullOrEmpty(provider?.FullName))
                {
                    result.RefProviders.Add(provider);
                }
            }

            // Must be filled before the item loop, because its Unbilled and Invoiced lists give
            // the used units for each service line.
            Hcai.Models.PlanBillInfo planBillInfo = new Hcai.Models.PlanBillInfo();
            planBillInfo.Fill4Invoice(DbContext, ocfItem.OCFID);
            // The first ToList runs the query, so the ordering, including Replace, happens in
            // memory. Lines sort by first service date, with null dates first, then by code
            // without dots, so "97.1" is compared as "971".
            var items = DbContext.InvoiceItemDetails.Where(d => d.InvoiceID == ocfItem.OCFID).ToList().OrderBy(d => d.FirstDateOfService).ThenBy(d => d.ItemServiceCode.Replace(".", "")).ToList();
            foreach (var itemDetail in items)
            {
                // Flags 1 and 2 both become block entries in Migs, flag 2 also keeping PMSGSKey
                // and ItemOrder. Flag 0 becomes a service line, and any other flag value is
                // dropped from the report.
                if (itemDetail.ItemVCForShow == 1)
                {
                    Hcai.Report.Model.Ocf21c.MigDescription mig = new Hcai.Report.Model.Ocf21c.MigDescription();
                    mig.FirstServiceDate = itemDetail.FirstDateOfService ?? DateTime.MinValue;
                    mig.Code = itemDetail.ItemServiceCode.Replace(".", "");
                    // CRLF is replaced first so a Windows line break becomes one space rather than
                    // two.
                    mig.Description = itemDetail.ItemDescription.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    mig.ProposedAmount = itemDetail.ItemAmount ?? 0.0;
                    // Approved amounts are zero unless the status is approved; a null approved
                    // amount also gives zero.
                    mig.ApprovedAmount = ((!isApproved) ? 0.0 : (itemDetail.aItemAmount ?? 0.0));
                    mig.Providers = GetProviders(itemDetail);
                    mig.AdjusterResponce = GetAdjusterReason(itemDetail.aAdjusterReasonCode, itemDetail.aAdjusterReasonCodeDesc, itemDetail.aAdjusterReasonOtherCodeDesc);
                    result.Migs.Add(mig);
                }
                else if (itemDetail.ItemVCForShow == 2)
                {
                    // Same mapping as flag 1, plus the key and order that tie the entry back to
                    // its source item.
                    Hcai.Report.Model.Ocf21c.MigDescription mig = new Hcai.Report.Model.Ocf21c.MigDescription
                    {
                        PMSGSKey = itemDetail.PMSGSKey,
                        ItemOrder = itemDetail.ItemOrder
                    };
                    mig.FirstServiceDate = itemDetail.FirstDateOfService ?? DateTime.MinValue;
                    mig.Code = itemDetail.ItemServiceCode.Replace(".", "");
                    mig.Description = itemDetail.ItemDescription.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    mig.ProposedAmount = itemDetail.ItemAmount ?? 0.0;
                    mig.ApprovedAmount = ((!isApproved) ? 0.0 : (itemDetail.aItemAmount ?? 0.0));
                    mig.Providers = GetProviders(itemDetail);
                    mig.AdjusterResponce = GetAdjusterReason(itemDetail.aAdjusterReasonCode, itemDetail.aAdjusterReasonCodeDesc, itemDetail.aAdjusterReasonOtherCodeDesc);
                    result.Migs.Add(mig);
                }
                else if (itemDetail.ItemVCForShow == 0)
                {
                    // ItemOrder defaults to 0 when null; unlike block entries, the service
                    // description keeps its line breaks.
                    Hcai.Report.Model.Common.ServiceDescription service = new Hcai.Report.Model.Common.ServiceDescription
                    {
                        PMSGSKey = itemDetail.PMSGSKey,
                        ItemOrder = (itemDetail.ItemOrder ?? 0),
                        Code = itemDetail.ItemServiceCode.Replace(".", "")
                    };
                    service.Description = itemDetail.ItemDescription;
                    service.Pr = itemDetail.ItemPR;
                    // The date falls back to ItemDate and then to DateTime.MinValue.
                    service.FirstServiceDate = itemDetail.FirstDateOfService ?? itemDetail.ItemDate ?? DateTime.MinValue;
                    service.Measure = itemDetail.ItemMeasure;
                    service.Units = itemDetail.ItemBaseUnit ?? 0.0;
                    service.ProposedTax = GetTax(ocfItem.DocumentDate, itemDetail.GST, itemDetail.PST);
                    service.ProposedRate = itemDetail.ItemRate ?? 0.0;
                    service.ProposedQty = itemDetail.ItemQty ?? 0;
                    service.ProposedAmount = itemDetail.ItemAmount ?? 0.0;
                    // Approved tax is an empty string, not a computed value, when the status is
                    // not approved.
                    service.ApprovedTax = (isApproved ? GetTax(ocfItem.DocumentDate, itemDetail.aGST, itemDetail.aPST) : "");
                    service.ApprovedRate = ((!isApproved) ? 0.0 : (itemDetail.aItemRate ?? 0.0));
                    service.ApprovedQty = ((!isApproved) ? 0 : (itemDetail.aItemQty ?? 0));
                    service.ApprovedAmount = ((!isApproved) ? 0.0 : (itemDetail.aItemAmount ?? 0.0));
                    service.AdjusterReason = GetAdjusterReason(itemDetail.aAdjusterReasonCode, itemDetail.aAdjusterReasonCodeDesc, itemDetail.aAdjusterReasonOtherCodeDesc);
                    service.GST = itemDetail.GST;
                    service.PST = itemDetail.PST;
                    // The first unbilled and first invoiced entries matching both ItemID and
                    // ItemCategory supply the units already used.
                    var unbilled = planBillInfo.Unbilled.FirstOrDefault((Hcai.Models.UnbilledCharge p) => p.ItemId == itemDetail.ItemID && p.ItemCategory == itemDetail.ItemCategory);
                    var invoiced = planBillInfo.Invoiced.FirstOrDefault((Hcai.Models.InvoicedItem p) => p.ItemId == itemDetail.ItemID && p.ItemCategory == itemDetail.ItemCategory);
                    // Used units are converted to quantity by dividing by the base units. For
                    // example, unbilled 1.0 plus invoiced 1.5 gives 2.5 units; with Units 0.5 that
                    // is 5.0 used, so a proposed quantity of 8 leaves 3. When Units is 0, the used
                    // quantity is taken as 0 to avoid dividing by zero.
                    var remUnits = (unbilled?.Units ?? 0.0) + (invoiced?.Units ?? 0.0);
                    var usedQty = service.Units != 0.0 ? remUnits / service.Units : 0.0;
                    // Rounds to two decimals with midpoints away from zero, so 3.125 becomes 3.13.
                    // The result goes negative when the used quantity exceeds the quantity.
                    service.ProposedRemQty = Math.Round(service.ProposedQty - usedQty, 2, MidpointRounding.AwayFromZero);
                    service.ApprovedRemQty = Math.Round(service.ApprovedQty - usedQty, 2, MidpointRounding.AwayFromZero);
                    result.ServiceDescriptions.Add(service);
                }
            }

            // Accumulators for the three location groups: proposed amounts, and the debits that
            // are subtracted from them.
            double proposedMoh = 0.0;
            double proposedOther1 = 0.0;
            double proposedOther2 = 0.0;
            double debitMoh = 0.0;
            // Proposed location amounts are added only when the refusal flag is 1, but debits are
            // summed whatever the flag.
            bool refusalGranted = mva.IsAmountRefused == 1;
            double debitOther2 = 0.0;
            double debitOther1 = 0.0;
            // Nothing is accumulated unless qOHIP or qEHC is 1, leaving all location totals at
            // zero.
            if (mva.qEHC == 1 || mva.qOHIP == 1)
            {
                if (mva.qOHIP == 1)
                {
                    if (refusalGranted)
                    {
                        if (mva.OHIPChiro.HasValue)
                        {
                            proposedMoh += mva.OHIPChiro.Value;
                        }

                        if (mva.OHIPPhysio.HasValue)
                        {
                            proposedMoh += mva.OHIPPhysio.Value;
                        }

                        if (mva.OHIPMassage.HasValue)
                        {
                            proposedMoh += mva.OHIPMassage.Value;
                        }

                        if (mva.OHIPX.HasValue)
                        {
                            proposedMoh += mva.OHIPX.Value;
                        }
                    }

                    // Debits count even when the refusal is not granted. In that case the MOH
                    // total is purely negative: debits of 10 and 5 give -15.
                    if (mva.OHIPChiro_Debit.HasValue)
                    {
                        debitMoh += mva.OHIPChiro_Debit.Value;
                    }

                    if (mva.OHIPPhysio_Debit.HasValue)
                    {
                        debitMoh += mva.OHIPPhysio_Debit.Value;
                    }

                    if (mva.OHIPMassage_Debit.HasValue)
                    {
                        debitMoh += mva.OHIPMassage_Debit.Value;
                    }

                    if (mva.OHIPX_Debit.HasValue)
                    {
                        debitMoh += mva.OHIPX_Debit.Value;
                    }
                }

                // The EHC flag feeds two separate groups, EHC1 into Other1 and EHC2 into Other2,
                // each with its own proposed and debit sums.
                if (mva.qEHC == 1)
                {
                    if (refusalGranted)
                    {
                        if (mva.EHC1Chiro.HasValue)
                        {
                            proposedOther1 += mva.EHC1Chiro.Value;
                        }

                        if (mva.EHC1Physio.HasValue)
                        {
                            proposedOther1 += mva.EHC1Physio.Value;
                        }

                        if (mva.EHC1Massage.HasValue)
                        {
                            proposedOther1 += mva.EHC1Massage.Value;
                        }

                        if (mva.EHC1X.HasValue)
                        {
                            proposedOther1 += mva.EHC1X.Value;
                        }
                    }

                    if (mva.EHC1Chiro_Debit.HasValue)
                    {
                        debitOther1 += mva.EHC1Chiro_Debit.Value;
                    }

                    if (mva.EHC1Physio_Debit.HasValue)
                    {
                        debitOther1 += mva.EHC1Physio_Debit.Value;
                    }

                    if (mva.EHC1Massage_Debit.HasValue)
                    {
                        debitOther1 += mva.EHC1Massage_Debit.Value;
                    }

                    if (mva.EHC1X_Debit.HasValue)
                    {
                        debitOther1 += mva.EHC1X_Debit.Value;
                    }

                    if (refusalGranted)
                    {
                        if (mva.EHC2Chiro.HasValue)
                        {
                            proposedOther2 += mva.EHC2Chiro.Value;
                        }

                        if (mva.EHC2Physio.HasValue)
                        {
                            proposedOther2 += mva.EHC2Physio.Value;
                        }

                        if (mva.EHC2Massage.HasValue)
                        {
                            proposedOther2 += mva.EHC2Massage.Value;
                        }

                        if (mva.EHC2X.HasValue)
                        {
                            proposedOther2 += mva.EHC2X.Value;
                        }
                    }

                    if (mva.EHC2Chiro_Debit.HasValue)
                    {
                        debitOther2 += mva.EHC2Chiro_Debit.Value;
                    }

                    if (mva.EHC2Physio_Debit.HasValue)
                    {
                        debitOther2 += mva.EHC2Physio_Debit.Value;
                    }

                    if (mva.EHC2Massage_Debit.HasValue)
                    {
                        debitOther2 += mva.EHC2Massage_Debit.Value;
                    }

                    if (mva.EHC2X_Debit.HasValue)
                    {
                        debitOther2 += mva.EHC2X_Debit.Value;
                    }
                }
            }

            // Sum over an empty sequence is already zero, so the Any check only makes the empty
            // case explicit.
            result.SubtotalMigProposedAmount = (result.Migs.Any() ? result.Migs.Sum((Hcai.Report.Model.Ocf21c.MigDescription m) => m.ProposedAmount) : 0.0);
            // Block subtotals include only lines flagged 1 or 2, since only those are added to Migs.
            result.SubtotalMigApprovedAmount = ((isApproved && result.Migs.Any()) ? result.Migs.Sum((Hcai.Report.Model.Ocf21c.MigDescription m) => m.ApprovedAmount) : 0.0);
            // The MOH net is not rounded here, unlike the other two, but the combined location
            // figure on the line after tax and interest is rounded.
            result.TotalProposedMOH = proposedMoh - debitMoh;
            result.TotalProposedOther1 = (proposedOther1 - debitOther1).RoundTo(2);
            result.TotalProposedOther2 = (proposedOther2 - debitOther2).RoundTo(2);
            // GST and PST from general info are added with nulls read as zero, then rounded to two
            // decimals.
            result.TotalProposedTax = (mva.InvoceGeneralInfo.InvoiceGST.GetValueOrDefault() + mva.InvoceGeneralInfo.InvoicePST.GetValueOrDefault()).RoundTo(2);
            result.TotalProposedInterest = mva.InvoceGeneralInfo.Interest.GetValueOrDefault();
            double totalProposedFromLocation = (result.TotalProposedMOH + result.TotalProposedOther1 + result.TotalProposedOther2).RoundTo(2);
            // Approved location totals come from the stored approved line costs minus their
            // debits, not from the item lines, and are zero when not approved.
            result.TotalApprovedMOH = (isApproved ? ((mva.MOHTotalApprovedLineCost.GetValueOrDefault() - mva.MOHTotalApprovedLineCost_Debit.GetValueOrDefault()).RoundTo(2)) : 0.0);
            result.TotalApprovedOther1 = (isApproved ? ((mva.EHC1TotalApprovedLineCost.GetValueOrDefault() - mva.EHC1TotalApprovedLineCost_Debit.GetValueOrDefault()).RoundTo(2)) : 0.0);
            result.TotalApprovedOther2 = (isApproved ? ((mva.EHC2TotalApprovedLineCost.GetValueOrDefault() - mva.EHC2TotalApprovedLineCost_Debit.GetValueOrDefault()).RoundTo(2)) : 0.0);
            result.TotalApprovedTax = (isApproved ? (mva.GSTApprovedLineCost.GetValueOrDefault() + mva.PSTApprovedLineCost.GetValueOrDefault()).RoundTo(2) : 0.0);
            result.TotalApprovedInterest = (isApproved ? mva.TotalInteresedApproved.GetValueOrDefault() : 0.0);
            double totalApprovedFromLocation = (result.TotalApprovedMOH + result.TotalApprovedOther1 + result.TotalApprovedOther2).RoundTo(2);
            // Service subtotals sum the per-line proposed and approved values built above;
            // approved sums are skipped entirely when not approved.
            result.SubtotalServicesProposedQty = (result.ServiceDescriptions.Any() ? result.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ProposedQty) : 0);
            result.SubtotalServicesProposedAmount = ((result.ServiceDescriptions.Any() ? result.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ProposedAmount) : 0.0).RoundTo(2));
            result.SubtotalServicesApprovedQty = ((result.ServiceDescriptions.Any() && isApproved) ? result.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ApprovedQty) : 0);
            result.SubtotalServicesApprovedAmount = ((isApproved && result.ServiceDescriptions.Any()) ? result.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ApprovedAmount).RoundTo(2) : 0.0);
            // The proposed subtotal is the block entries plus the service lines, rounded to two
            // decimals.
            result.TotalProposedSubtotal = (result.SubtotalMigProposedAmount + result.SubtotalServicesProposedAmount).RoundTo(2);
            result.TotalApprovedSubtotal = ((isApproved ? (result.SubtotalMigApprovedAmount + result.SubtotalServicesApprovedAmount) : 0.0).RoundTo(2));
            // The grand total adds subtotal, tax, interest and net location amounts: 200 + 26 + 0
            // + (-15) gives 211.
            result.TotalProposed = (result.TotalProposedSubtotal + result.TotalProposedTax + result.TotalProposedInterest + totalProposedFromLocation).RoundTo(2);
            result.TotalApproved = ((isApproved ? (result.TotalApprovedSubtotal + result.TotalApprovedTax + result.TotalApprovedInterest + totalApprovedFromLocation) : 0.0).RoundTo(2));
            // Each debit is copied as stored, possibly null, when approved, and is 0.0 otherwise.
            result.MOHTotalApprovedLineCost_Debit = (isApproved ? mva.MOHTotalApprovedLineCost_Debit : 0.0);
            result.EHC1TotalApprovedLineCost_Debit = (isApproved ? mva.EHC1TotalApprovedLineCost_Debit : 0.0);
            result.EHC2TotalApprovedLineCost_Debit = (isApproved ? mva.EHC2TotalApprovedLineCost_Debit : 0.0);
            return result;
        }
    }
}
