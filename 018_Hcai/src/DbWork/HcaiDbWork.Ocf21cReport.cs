using System;
using System.Linq;
using Veldenia.Models;

namespace Hcai.DbWork
{
    public partial class HcaiDbWork : IDisposable
    {
        private Hcai.Report.Model.Ocf21c.ReportOcf21c ReadDocOcf21C(Hcai.Models.HcaiTableLineItem ocfItem)
        {
            var tobj = (from p in DbContext.MVAInvoices
                        where p.InvoiceID == ocfItem.OCFID
                        select p).FirstOrDefault();
            // No invoice row, or a row without general info, yields null instead of a statement,
            // so callers must handle a null result.
            if (tobj?.InvoceGeneralInfo == null)
            {
                return null;
            }

            // "Approved as amended" counts as approved too. This flag gates every approved figure
            // below, so unapproved invoices show zeros or blanks in all approved columns.
            bool isApproved = ocfItem.OCFStatus == (short)Pelterel.HcaiPms.Client.Enums.HcaiStatus.Approved || ocfItem.OCFStatus == (short)Pelterel.HcaiPms.Client.Enums.HcaiStatus.ApprovedAsAmended;
            Hcai.Report.Model.Ocf21c.ReportOcf21c result = new Hcai.Report.Model.Ocf21c.ReportOcf21c
            {
                DocId = ocfItem.OCFID,
                OcfType = ocfItem.OCFType,
                OcfStatusId = ocfItem.OCFStatus,
                OcfStatus = Pelterel.HcaiPms.Client.Enums.HcaiStatusHelper.ToName((Pelterel.HcaiPms.Client.Enums.HcaiStatus)ocfItem.OCFStatus),
                StatusDate = ocfItem.StatusDate,
                SentDate = tobj.InvoceGeneralInfo.InvoiceSentDate ?? DateTime.MinValue,
                LockStatus = ocfItem.LockStatus,
                DocumentDate = ocfItem.DocumentDate,
                ClinicName = DbContext.Business_Center.FirstOrDefault()?.BusinessName ?? "Unknown",
                Error = ocfItem.ErrorMsg,
                DaysDelayed = ocfItem.NumberOfDays?.ToString(),
                HcaiDocumentNumber = ocfItem.HCAINumber,
                Category = GetCategory(tobj.InvoceGeneralInfo.CategoryID)
            };
            result.CaseId = ocfItem.CaseID;
            // A middle name is inserted only when present, which avoids a double space between
            // first and last names.
            result.ApplicantName = tobj.CIFirstName + (!string.IsNullOrEmpty(tobj.CIMiddleName) ? " " + tobj.CIMiddleName : string.Empty) + " " + tobj.CILastName;
            result.AdjusterName = tobj.IIAdjFirstName + " " + tobj.IIAdjLastName;
            result.InsurerCompany = tobj.IIName;
            result.ApplicantClaim = tobj.CIClaimNo;
            result.ApplicantPolicy = tobj.CIPolicyNo;
            result.DateofLoss = tobj.CIDOL;
            result.PlanReference = MakePlanReference(tobj.PlanType, tobj.PlanNumber);
            // Insurer comments take precedence. The additional comments are shown only when the
            // comments are null or empty.
            result.EobComments = (!string.IsNullOrEmpty(tobj.Comments) ? tobj.Comments : tobj.AdditionalComments);
            Hcai.Report.Model.Ocf21c.ReportOcf21c tsubj = result;

            var paperWork = (tobj.ReportID == null ? null : DbContext.PaperWorks.FirstOrDefault(p => p.ReportID == tobj.ReportID));

            if (paperWork != null)
            {
                var status = LastHcaiStatus((long)tobj.ReportID.Value, Pelterel.HcaiPms.Client.Enums.DocumentTypeHelper.FromString(paperWork.ReportType));
                // With no recorded status for the linked plan, the numeric value 1 is used as the
                // default status.
                Pelterel.HcaiPms.Client.Enums.HcaiStatus hcaiStatus = (Pelterel.HcaiPms.Client.Enums.HcaiStatus)(status?.OCFStatus ?? 1);
                tsubj.PlanOcfStatus = Pelterel.HcaiPms.Client.Enums.HcaiStatusHelper.ToName(hcaiStatus);
                tsubj.PlanStatus = (int)hcaiStatus;
                // This compares enum values numerically. It relies on every status at or after
                // ForResponse meaning the plan was submitted, so reordering the enum changes the
                // result.
                tsubj.PlanIsActual = (int)tsubj.PlanStatus >= (int)Pelterel.HcaiPms.Client.Enums.HcaiStatus.ForResponse;
            }

            // Referring providers are looked up by letter, A through F in order. Any slot whose
            // provider has no full name is left out, so the list can hold 0 to 6 entries.
            for (char t = 'A'; t <= 'F'; t = (char)(t + 1))
            {
                Hcai.Report.Model.Common.RefProvider tsub = GetProviderByLetterOcf21(tobj, t.ToString());

                if (!string.IsNullOrEmpty(tsub?.FullName))
                {
                    tsubj.RefProviders.Add(tsub);
                }
            }

            Hcai.Models.PlanBillInfo planBillInfo = new Hcai.Models.PlanBillInfo();
            planBillInfo.Fill4Invoice(DbContext, ocfItem.OCFID);
            // The rows are materialised first, so sorting and the dot stripping run in memory.
            // Lines sort by first service date, then by service code without dots, which means
            // "1.2" and "12" sort as equal.
            var items = DbContext.InvoiceItemDetails.Where(d => d.InvoiceID == ocfItem.OCFID).ToList().OrderBy(d => d.FirstDateOfService).ThenBy(d => d.ItemServiceCode.Replace(".", "")).ToList();
            foreach (var itemDetail in items)
            {
                if ((int?)itemDetail.ItemVCForShow == 1)
                {
                    Hcai.Report.Model.Ocf21c.MigDescription tsub2 = new Hcai.Report.Model.Ocf21c.MigDescription();
                    tsub2.FirstServiceDate = itemDetail.FirstDateOfService ?? DateTime.MinValue;
                    tsub2.Code = itemDetail.ItemServiceCode.Replace(".", "");
                    // Line breaks are flattened to spaces, so a block description prints on one
                    // line. Service descriptions at 113 keep their line breaks.
                    tsub2.Description = itemDetail.ItemDescription.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    tsub2.ProposedAmount = itemDetail.ItemAmount ?? 0.0;
                    tsub2.ApprovedAmount = ((!isApproved) ? 0.0 : (itemDetail.aItemAmount ?? 0.0));
                    tsub2.Providers = GetProviders(itemDetail);
                    tsub2.AdjusterResponce = GetAdjusterReason(itemDetail.aAdjusterReasonCode, itemDetail.aAdjusterReasonCodeDesc, itemDetail.aAdjusterReasonOtherCodeDesc);
                    tsubj.Migs.Add(tsub2);
                }
                else if ((int?)itemDetail.ItemVCForShow == 2)
                {
                    Hcai.Report.Model.Ocf21c.MigDescription tsub3 = new Hcai.Report.Model.Ocf21c.MigDescription
                    {
                        PMSGSKey = itemDetail.PMSGSKey,
                        ItemOrder = itemDetail.ItemOrder
                    };
                    tsub3.FirstServiceDate = itemDetail.FirstDateOfService ?? DateTime.MinValue;
                    tsub3.Code = itemDetail.ItemServiceCode.Replace(".", "");
                    tsub3.Description = itemDetail.ItemDescription.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    tsub3.ProposedAmount = itemDetail.ItemAmount ?? 0.0;
                    tsub3.ApprovedAmount = ((!isApproved) ? 0.0 : (itemDetail.aItemAmount ?? 0.0));
                    tsub3.Providers = GetProviders(itemDetail);
                    tsub3.AdjusterResponce = GetAdjusterReason(itemDetail.aAdjusterReasonCode, itemDetail.aAdjusterReasonCodeDesc, itemDetail.aAdjusterReasonOtherCodeDesc);
                    Hcai.Report.Model.Ocf21c.MigDescription tsub4 = tsub3;
                    tsubj.Migs.Add(tsub4);
                }
                else if ((int?)itemDetail.ItemVCForShow == 0)
                {
                    Hcai.Report.Model.Common.ServiceDescription tsub5 = new Hcai.Report.Model.Common.ServiceDescription
                    {
                        PMSGSKey = itemDetail.PMSGSKey,
                        ItemOrder = (itemDetail.ItemOrder ?? 0),
                        Code = itemDetail.ItemServiceCode.Replace(".", "")
                    };
                    tsub5.Description = itemDetail.ItemDescription;
                    tsub5.Pr = itemDetail.ItemPR;
                    // When there is no first date of service, the item date is used, and
                    // DateTime.MinValue only if both are missing.
                    tsub5.FirstServiceDate = itemDetail.FirstDateOfService ?? itemDetail.ItemDate ?? DateTime.MinValue;
                    tsub5.Measure = itemDetail.ItemMeasure;
                    tsub5.Units = itemDetail.ItemBaseUnit ?? 0.0;
                    tsub5.ProposedTax = GetTax(ocfItem.DocumentDate, itemDetail.GST, itemDetail.PST);
                    tsub5.ProposedRate = itemDetail.ItemRate ?? 0.0;
                    tsub5.ProposedQty = itemDetail.ItemQty ?? 0;
                    tsub5.ProposedAmount = itemDetail.ItemAmount ?? 0.0;
                    // Approved tax is an empty string, not a zero amount, when the invoice is not
                    // approved, so the cell stays blank.
                    tsub5.ApprovedTax = (isApproved ? GetTax(ocfItem.DocumentDate, itemDetail.aGST, itemDetail.aPST) : "");
                    tsub5.ApprovedRate = ((!isApproved) ? 0.0 : (itemDetail.aItemRate ?? 0.0));
                    tsub5.ApprovedQty = ((!isApproved) ? 0 : (itemDetail.aItemQty ?? 0));
                    tsub5.ApprovedAmount = ((!isApproved) ? 0.0 : (itemDetail.aItemAmount ?? 0.0));
                    tsub5.AdjusterReason = GetAdjusterReason(itemDetail.aAdjusterReasonCode, itemDetail.aAdjusterReasonCodeDesc, itemDetail.aAdjusterReasonOtherCodeDesc);
                    tsub5.GST = itemDetail.GST;
                    tsub5.PST = itemDetail.PST;
                    Hcai.Report.Model.Common.ServiceDescription an = tsub5;
                    var unbilled = planBillInfo.Unbilled.FirstOrDefault((Hcai.Models.UnbilledCharge p) => p.ItemId == itemDetail.ItemID && p.ItemCategory == itemDetail.ItemCategory);
                    var invoiced = planBillInfo.Invoiced.FirstOrDefault((Hcai.Models.InvoicedItem p) => p.ItemId == itemDetail.ItemID && p.ItemCategory == itemDetail.ItemCategory);
                    var remUnits = (unbilled?.Units ?? 0.0) + (invoiced?.Units ?? 0.0);
                    // Remaining quantity is the line quantity minus the already invoiced and
                    // unbilled units, converted to items by dividing by units per item. The
                    // division binds before the subtraction. For example, qty 10 with 0.5 units
                    // per item and 2 units used gives 10 - 2/0.5 = 6. The result is rounded to 2
                    // decimals, with halves going away from zero.
                    var usedQty = an.Units != 0.0 ? remUnits / an.Units : 0.0;
                    an.ProposedRemQty = Math.Round(an.ProposedQty - usedQty, 2, MidpointRounding.AwayFromZero);
                    // Same conversion as the proposed figure, but from the approved quantity. That
                    // quantity is 0 when not approved, so the remainder can go negative.
                    an.ApprovedRemQty = Math.Round(an.ApprovedQty - usedQty, 2, MidpointRounding.AwayFromZero);
                    tsubj.ServiceDescriptions.Add(an);
                }
            }

            double proposedMoh = 0.0;
            double proposedOther1 = 0.0;
            double proposedOther2 = 0.0;
            double debitMoh = 0.0;
            // Plan amounts are counted as proposed only when the refusal flag is 1. The matching
            // debits below are always accumulated, so without a refusal each total ends up as
            // minus its debits.
            bool refusalGranted = (int?)tobj.IsAmountRefused == 1;
            double debitOther2 = 0.0;
            double debitOther1 = 0.0;
            // Health-plan offsets are read only when the government plan flag (qOHIP) or the
            // extended-care flag (qEHC) is set. Otherwise all six accumulators stay 0.
            if ((int?)tobj.qEHC == 1 || (int?)tobj.qOHIP == 1)
            {
                if ((int?)tobj.qOHIP == 1)
                {
                    if (refusalGranted)
                    {
                        if (tobj.OHIPChiro.HasValue)
                        {
                            proposedMoh += tobj.OHIPChiro.Value;
                        }

                        if (tobj.OHIPPhysio.HasValue)
                        {
                            proposedMoh += tobj.OHIPPhysio.Value;
                        }

                        if (tobj.OHIPMassage.HasValue)
                        {
                            proposedMoh += tobj.OHIPMassage.Value;
                        }

                        if (tobj.OHIPX.HasValue)
                        {
                            proposedMoh += tobj.OHIPX.Value;
                        }
                    }

                    if (tobj.OHIPChiro_Debit.HasValue)
                    {
                        debitMoh += tobj.OHIPChiro_Debit.Value;
                    }

                    if (tobj.OHIPPhysio_Debit.HasValue)
                    {
                        debitMoh += tobj.OHIPPhysio_Debit.Value;
                    }

                    if (tobj.OHIPMassage_Debit.HasValue)
                    {
                        debitMoh += tobj.OHIPMassage_Debit.Value;
                    }

                    if (tobj.OHIPX_Debit.HasValue)
                    {
                        debitMoh += tobj.OHIPX_Debit.Value;
                    }
                }

                // The extended-care flag drives both EHC1 and EHC2 amounts. EHC2 has no flag of
                // its own.
                if ((int?)tobj.qEHC == 1)
                {
                    if (refusalGranted)
                    {
                        if (tobj.EHC1Chiro.HasValue)
                        {
                            proposedOther1 += tobj.EHC1Chiro.Value;
                        }

                        if (tobj.EHC1Physio.HasValue)
                        {
                            proposedOther1 += tobj.EHC1Physio.Value;
                        }

                        if (tobj.EHC1Massage.HasValue)
                        {
                            proposedOther1 += tobj.EHC1Massage.Value;
                        }

                        if (tobj.EHC1X.HasValue)
                        {
                            proposedOther1 += tobj.EHC1X.Value;
                        }
                    }

                    if (tobj.EHC1Chiro_Debit.HasValue)
                    {
                        debitOther1 += tobj.EHC1Chiro_Debit.Value;
                    }

                    if (tobj.EHC1Physio_Debit.HasValue)
                    {
                        debitOther1 += tobj.EHC1Physio_Debit.Value;
                    }

                    if (tobj.EHC1Massage_Debit.HasValue)
                    {
                        debitOther1 += tobj.EHC1Massage_Debit.Value;
                    }

                    if (tobj.EHC1X_Debit.HasValue)
                    {
                        debitOther1 += tobj.EHC1X_Debit.Value;
                    }

                    if (refusalGranted)
                    {
                        if (tobj.EHC2Chiro.HasValue)
                        {
                            proposedOther2 += tobj.EHC2Chiro.Value;
                        }

                        if (tobj.EHC2Physio.HasValue)
                        {
                            proposedOther2 += tobj.EHC2Physio.Value;
                        }

                        if (tobj.EHC2Massage.HasValue)
                        {
                            proposedOther2 += tobj.EHC2Massage.Value;
                        }

                        if (tobj.EHC2X.HasValue)
                        {
                            proposedOther2 += tobj.EHC2X.Value;
                        }
                    }

                    if (tobj.EHC2Chiro_Debit.HasValue)
                    {
                        debitOther2 += tobj.EHC2Chiro_Debit.Value;
                    }

                    if (tobj.EHC2Physio_Debit.HasValue)
                    {
                        debitOther2 += tobj.EHC2Physio_Debit.Value;
                    }

                    if (tobj.EHC2Massage_Debit.HasValue)
                    {
                        debitOther2 += tobj.EHC2Massage_Debit.Value;
                    }

                    if (tobj.EHC2X_Debit.HasValue)
                    {
                        debitOther2 += tobj.EHC2X_Debit.Value;
                    }
                }
            }

            tsubj.SubtotalMigProposedAmount = (tsubj.Migs.Any() ? tsubj.Migs.Sum((Hcai.Report.Model.Ocf21c.MigDescription m) => m.ProposedAmount) : 0.0);
            // Block subtotals include only lines flagged 1 or 2, since only those are added to Migs.
            tsubj.SubtotalMigApprovedAmount = ((isApproved && tsubj.Migs.Any()) ? tsubj.Migs.Sum((Hcai.Report.Model.Ocf21c.MigDescription m) => m.ApprovedAmount) : 0.0);
            // Unlike the two EHC totals, the government plan total is not rounded here. It gets
            // rounded only inside the combined sum at 291.
            tsubj.TotalProposedMOH = proposedMoh - debitMoh;
            tsubj.TotalProposedOther1 = (proposedOther1 - debitOther1).RoundTo(2);
            tsubj.TotalProposedOther2 = (proposedOther2 - debitOther2).RoundTo(2);
            // Proposed tax is the invoice-level GST plus PST, with missing values taken as 0. It
            // is not summed from the per-line taxes.
            result.TotalProposedTax = (tobj.InvoceGeneralInfo.InvoiceGST.GetValueOrDefault() + tobj.InvoceGeneralInfo.InvoicePST.GetValueOrDefault()).RoundTo(2);
            result.TotalProposedInterest = tobj.InvoceGeneralInfo.Interest.GetValueOrDefault();
            // Plan offsets are added into the grand total as signed values. For example, 50
            // proposed minus 80 debited gives -30, which lowers TotalProposed.
            double totalProposedFromLocation = (tsubj.TotalProposedMOH + tsubj.TotalProposedOther1 + tsubj.TotalProposedOther2).RoundTo(2);
            // Approved plan totals are the approved line cost minus its debit, each rounded to 2
            // decimals, and are 0 when not approved.
            result.TotalApprovedMOH = (isApproved ? ((tobj.MOHTotalApprovedLineCost.GetValueOrDefault() - tobj.MOHTotalApprovedLineCost_Debit.GetValueOrDefault()).RoundTo(2)) : 0.0);
            result.TotalApprovedOther1 = (isApproved ? ((tobj.EHC1TotalApprovedLineCost.GetValueOrDefault() - tobj.EHC1TotalApprovedLineCost_Debit.GetValueOrDefault()).RoundTo(2)) : 0.0);
            result.TotalApprovedOther2 = (isApproved ? ((tobj.EHC2TotalApprovedLineCost.GetValueOrDefault() - tobj.EHC2TotalApprovedLineCost_Debit.GetValueOrDefault()).RoundTo(2)) : 0.0);
            result.TotalApprovedTax = (isApproved ? (tobj.GSTApprovedLineCost.GetValueOrDefault() + tobj.PSTApprovedLineCost.GetValueOrDefault()).RoundTo(2) : 0.0);
            result.TotalApprovedInterest = (isApproved ? tobj.TotalInteresedApproved.GetValueOrDefault() : 0.0);
            double totalApprovedFromLocation = (result.TotalApprovedMOH + result.TotalApprovedOther1 + result.TotalApprovedOther2).RoundTo(2);
            // Quantities sum as whole numbers, while amounts are summed and then rounded to 2
            // decimals.
            result.SubtotalServicesProposedQty = (tsubj.ServiceDescriptions.Any() ? tsubj.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ProposedQty) : 0);
            result.SubtotalServicesProposedAmount = ((tsubj.ServiceDescriptions.Any() ? tsubj.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ProposedAmount) : 0.0).RoundTo(2));
            result.SubtotalServicesApprovedQty = ((tsubj.ServiceDescriptions.Any() && isApproved) ? tsubj.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ApprovedQty) : 0);
            result.SubtotalServicesApprovedAmount = ((isApproved && tsubj.ServiceDescriptions.Any()) ? tsubj.ServiceDescriptions.Sum((Hcai.Report.Model.Common.ServiceDescription m) => m.ApprovedAmount).RoundTo(2) : 0.0);
            result.TotalProposedSubtotal = (tsubj.SubtotalMigProposedAmount + tsubj.SubtotalServicesProposedAmount).RoundTo(2);
            result.TotalApprovedSubtotal = ((isApproved ? (tsubj.SubtotalMigApprovedAmount + tsubj.SubtotalServicesApprovedAmount) : 0.0).RoundTo(2));
            // Grand total = subtotal + tax + interest + plan offsets, rounded to 2 decimals. For
            // example, 400 + 52 + 0 + (-30) = 422.
            result.TotalProposed = (result.TotalProposedSubtotal + result.TotalProposedTax + result.TotalProposedInterest + totalProposedFromLocation).RoundTo(2);
            // Mirrors the proposed total, using the approved parts. Every term is already 0 when
            // not approved, and the guard repeats that.
            result.TotalApproved = ((isApproved ? (result.TotalApprovedSubtotal + result.TotalApprovedTax + result.TotalApprovedInterest + totalApprovedFromLocation) : 0.0).RoundTo(2));
            // The debit columns are echoed only for approved invoices. Otherwise they are set to
            // 0, not null.
            result.MOHTotalApprovedLineCost_Debit = (isApproved ? tobj.MOHTotalApprovedLineCost_Debit : 0.0);
            result.EHC1TotalApprovedLineCost_Debit = (isApproved ? tobj.EHC1TotalApprovedLineCost_Debit : 0.0);
            result.EHC2TotalApprovedLineCost_Debit = (isApproved ? tobj.EHC2TotalApprovedLineCost_Debit : 0.0);
            return result;
        }
    }
}
