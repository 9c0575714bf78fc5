/*
 * Builds adjuster-response (AR) reply objects from report data for five form types: OCF18, OCF23,
 * OCF21B, OCF21C and Form1. The public entry point picks a private builder overload by the
 * report's type string, and each builder copies approved line items and totals into a new reply.
 * Every reply is stamped with the current local time and the status "Partially Approved". The
 * OCF18, OCF23 and OCF21C builders also write computed totals back into the report object they
 * were given. Only the Form1 path reads the database, to fill in claimant details for the case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelterel.HcaiPms.Client.Enums;
using Pelterel.HcaiPms.Client.Models;
using Pelterel.HcaiPms.Client.Models.Answer;
using Pelterel.HcaiPms.Client.Models.AR;
using Pelterel.HcaiPms.Client.Utils;
using Hcai.DbWork;
using Hcai.Report.Model.Common;
using Hcai.Report.Model.Form1;
using Hcai.Report.Model.Ocf18;
using Hcai.Report.Model.Ocf21b;
using Hcai.Report.Model.Ocf21c;
using Hcai.Report.Model.Ocf23;
using Veldenia.Models;

namespace Hcai.Report
{
    internal static class ReportPrepare
    {
        /// <summary>
        /// Picks the builder by upper-casing OcfType, so "ocf18" and "OCF18" choose the same
        /// branch. The report is downcast with `as`, which yields null if its runtime type is not
        /// the matching report subclass. Only the Form1 builder receives the database context.
        /// </summary>
        internal static ArBase PrepareReply(UniversalCPR dbContext, Model.ReportOcfBase data)
        {
            switch (data.OcfType.ToUpper())
            {
                case "OCF18":
                    return PrepareReply(data as ReportOcf18);
                case "OCF23":
                    return PrepareReply(data as ReportOcf23);
                case "OCF21B":
                    return PrepareReply(data as ReportOcf21b);
                case "OCF21C":
                    return PrepareReply(data as ReportOcf21c);
                case "FORM1":
                    return PrepareReply(dbContext, data as ReportForm1);
            }

            // Any type string not listed above gets a null reply.
            return null;
        }

        /// <summary>
        /// Builds an OCF21B reply with one line per service description and sums GST and PST from
        /// the approved amounts. The insurer totals are copied from the report's precomputed
        /// approved subtotals.
        /// </summary>
        private static ArBase PrepareReply(ReportOcf21b data)
        {
            var reply = new ArOCF21b
            {
                Adjuster_Response_Date = DateTime.Now,
                Submission_Date = DateTime.Now,
                Document_Status = "Partially Approved",
                HCAI_Document_Number = data.HcaiDocumentNumber
            };

            // These are nullable so they can hold the nullable product below; they are reduced to
            // 0 when null before being written out.
            double? nGst = 0;
            double? nPst = 0;

            foreach (ServiceDescription si in data.ServiceDescriptions)
            {
                // The line key is the service's PMSGSKey when it has one, otherwise its ItemOrder.
                // A tax flag is Yes only for a rate above zero.
                reply.OCF21B_LineItem.Add(new AdjusterResponseOCF21BLineItem
                {
                    PMSGSKey = string.Format("{0}",si.PMSGSKey.HasValue ? (int)si.PMSGSKey.Value : si.ItemOrder),
                    GST = si.GST > 0 ? FlagEnum.Yes : FlagEnum.No,
                    PST = si.PST > 0 ? FlagEnum.Yes : FlagEnum.No,
                    LineCost = (decimal)si.ApprovedAmount
                });

                // The tax rate is a percentage, so an approved amount of 200 with a GST of 13 adds
                // 200 × 0.13 = 26. A missing rate adds nothing.
                nGst += si.ApprovedAmount*(si.GST/100 ?? 0);
                nPst += si.ApprovedAmount*(si.PST/100 ?? 0);
            }

            reply.OtherInsuranceAmountsOCF21B.MOH.LineCost = (decimal)data.TotalApprovedMOH;
            reply.OtherInsuranceAmountsOCF21B.Insurer1.LineCost = (decimal)data.TotalApprovedOther1;
            reply.OtherInsuranceAmountsOCF21B.Insurer2.LineCost = (decimal)data.TotalApprovedOther2;
            // The debit totals are nullable on the report and become 0 when absent.
            reply.OtherInsuranceAmountsOCF21B.MOHDebits.LineCost = (decimal)(data.MOHTotalApprovedLineCost_Debit ?? 0);
            reply.OtherInsuranceAmountsOCF21B.Insurer1Debits.LineCost = (decimal)(data.EHC1TotalApprovedLineCost_Debit ?? 0);
            reply.OtherInsuranceAmountsOCF21B.Insurer2Debits.LineCost = (decimal)(data.EHC2TotalApprovedLineCost_Debit ?? 0);

            reply.InsurerTotalsOCF21B.MOH_Approved = (decimal)data.TotalApprovedMOH;
            // Combines both other insurers into one approved figure.
            reply.InsurerTotalsOCF21B.OtherInsurers_Approved = (decimal)(data.TotalApprovedOther1 + data.TotalApprovedOther2);
            // Only the tax totals are rounded to two decimals here; the other amounts are cast as
            // they are.
            reply.InsurerTotalsOCF21B.GST.LineCost = (decimal)(nGst ?? 0).RoundTo(2);
            reply.InsurerTotalsOCF21B.PST.LineCost = (decimal)(nPst ?? 0).RoundTo(2);
            reply.InsurerTotalsOCF21B.SubTotal_Approved = (decimal)data.SubtotalApprovedAmount;
            reply.InsurerTotalsOCF21B.Interest.LineCost = (decimal)data.TotalApprovedInterest;
            // The auto insurer total equals the approved subtotal, with no tax or interest added.
            reply.InsurerTotalsOCF21B.AutoInsurerTotal_Approved = reply.InsurerTotalsOCF21B.SubTotal_Approved;
            reply.ApprovedByOnPDF = data.AdjusterName;
            return reply;
        }

        /// <summary>
        /// Builds an OCF21C reply from two lists: MIG items, which carry no tax flags, and other
        /// reimbursable services, which do.
        /// </summary>
        private static ArBase PrepareReply(ReportOcf21c data)
        {
            // Writes the combined subtotal back into the report before it is read into
            // SubTotal_Approved further down. For example, MIG 300.00 plus services 125.50 gives
            // 425.50.
            data.TotalApprovedSubtotal = (data.SubtotalMigApprovedAmount + data.SubtotalServicesApprovedAmount).RoundTo(2);
            var reply = new ArOCF21c
            {
                Adjuster_Response_Date = DateTime.Now,
                Submission_Date = DateTime.Now,
                Document_Status = "Partially Approved",
                HCAI_Document_Number = data.HcaiDocumentNumber
            };

            foreach (MigDescription mig in data.Migs)
            {
                // MIG items without a PMSGSKey fall back to ItemOrder, and to 0 if that is also
                // null.
                int nPMSGSKey = mig.PMSGSKey != null ? (int)mig.PMSGSKey.Value : mig.ItemOrder ?? 0;
                reply.OCF21C_PAFReimbursable_LineItem.Add(new AdjusterResponseOCF21CPAFReimbursableLineItem
                {
                    PMSGSKey = string.Format("{0}", nPMSGSKey),
                    LineCost = (decimal)mig.ApprovedAmount
                });
            }

            // These totals follow the same percentage rule as in the OCF21B builder.
            double nGst = 0, nPst = 0;
            foreach (ServiceDescription si in data.ServiceDescriptions)
            {
                int nPMSGSKey = si.PMSGSKey != null ? (int)si.PMSGSKey.Value : si.ItemOrder; 
                reply.OCF21C_OtherReimbursable_LineItem.Add(new AdjusterResponseOCF21COtherReimbursableLineItem
                {
                    PMSGSKey = string.Format("{0}", nPMSGSKey),
                    GST = si.GST > 0 ? FlagEnum.Yes : FlagEnum.No,
                    PST = si.PST > 0 ? FlagEnum.Yes : FlagEnum.No,
                    LineCost = (decimal)si.ApprovedAmount
                });

                nGst += si.ApprovedAmount * (si.GST / 100 ?? 0);
                nPst += si.ApprovedAmount * (si.PST / 100 ?? 0);
            }

            reply.OtherInsuranceAmountsOCF21C.MOH.LineCost = (decimal)data.TotalApprovedMOH;
            reply.OtherInsuranceAmountsOCF21C.Insurer1.LineCost = (decimal)data.TotalApprovedOther1;
            reply.OtherInsuranceAmountsOCF21C.Insurer2.LineCost = (decimal)data.TotalApprovedOther2;
            reply.OtherInsuranceAmountsOCF21C.MOHDebits.LineCost = (decimal)(data.MOHTotalApprovedLineCost_Debit ?? 0);
            reply.OtherInsuranceAmountsOCF21C.Insurer1Debits.LineCost = (decimal)(data.EHC1TotalApprovedLineCost_Debit ?? 0);
            reply.OtherInsuranceAmountsOCF21C.Insurer2Debits.LineCost = (decimal)(data.EHC2TotalApprovedLineCost_Debit ?? 0);

            reply.InsurerTotalsOCF21C.MOH_Approved = (decimal)data.TotalApprovedMOH;
            // Unlike the OCF21B builder, this combined other-insurer amount is rounded to two
            // decimals.
            reply.InsurerTotalsOCF21C.OtherInsurers_Approved = (decimal)(data.TotalApprovedOther1 + data.TotalApprovedOther2).RoundTo(2);
            reply.InsurerTotalsOCF21C.GST.LineCost = (decimal)nGst.RoundTo(2);
            reply.InsurerTotalsOCF21C.PST.LineCost = (decimal)nPst.RoundTo(2);
            reply.InsurerTotalsOCF21C.SubTotal_Approved = (decimal)data.TotalApprovedSubtotal;
            reply.InsurerTotalsOCF21C.Interest.LineCost = (decimal)data.TotalApprovedInterest;
            // As with OCF21B, the auto insurer total copies the approved subtotal.
            reply.InsurerTotalsOCF21C.AutoInsurerTotal_Approved = reply.InsurerTotalsOCF21C.SubTotal_Approved;
            reply.ApprovedByOnPDF = data.AdjusterName;
            return reply;
        }
        
        /// <summary>
        /// Builds an OCF18 reply. Each service becomes a non-session line with its approved count,
        /// its rate as the line cost and its approved amount as the line total.
        /// </summary>
        private static ArBase PrepareReply(ReportOcf18 data)
        {
            var reply = new ArOCF18
            {
                Adjuster_Response_Date = DateTime.Now,
                Submission_Date = DateTime.Now,
                Document_Status = "Partially Approved",
                HCAI_Document_Number = data.HcaiDocumentNumber
            };

            double nGst = 0, nPst = 0;
            // Resetting TotalApproved and then adding to it per line leaves the report holding the
            // sum of approved line amounts, without tax. A later call therefore does not double
            // it.
            data.TotalApproved = 0;
            foreach (ServiceDescription si in data.ServiceDescriptions)
            {
                // The list is created on first use.
                if (reply.OCF18_NonSessionGA_ItemsApproved == null) reply.OCF18_NonSessionGA_ItemsApproved = new List<AdjusterResponseOCF18NonSessionLineItem>();
                reply.OCF18_NonSessionGA_ItemsApproved.Add(new AdjusterResponseOCF18NonSessionLineItem
                {
                    PMSGSKey = string.Format("{0}", si.ItemOrder),
                    Approved_Count = (uint)si.ApprovedQty,
                    GST = si.GST > 0 ? FlagEnum.Yes : FlagEnum.No,
                    PST = si.PST > 0 ? FlagEnum.Yes : FlagEnum.No,
                    LineCost = (decimal)si.ApprovedRate,
                    TotalLineCost = (decimal)si.ApprovedAmount
                });

                nGst += si.ApprovedAmount * (si.GST / 100 ?? 0);
                nPst += si.ApprovedAmount * (si.PST / 100 ?? 0);
                data.TotalApproved += si.ApprovedAmount;
            }

            reply.OCF18_InsurerTotals.SubTotal_Approved = (decimal)data.SubtotalApprovedAmount;
            reply.OCF18_InsurerTotals.MOH.LineCost = (decimal)data.TotalApprovedMOH;
            reply.OCF18_InsurerTotals.OtherInsurers.LineCost = (decimal)data.TotalApprovedOther.RoundTo(2);
            reply.OCF18_InsurerTotals.GST.LineCost = (decimal)nGst.RoundTo(2);
            reply.OCF18_InsurerTotals.PST.LineCost = (decimal)nPst.RoundTo(2);
            // The auto insurer total comes from the summed line amounts, while the subtotal above
            // comes from the report's own SubtotalApprovedAmount.
            reply.OCF18_InsurerTotals.AutoInsurerTotal_Approved = (decimal)data.TotalApproved.RoundTo(2);
            reply.OCF18_InsurerTotals.TotalCount_Approved = data.SubtotalApprovedQty;
            // The name is split on single spaces. "A B" gives first name "A" and last name "B".
            // "B" alone gives only a last name. Three or more parts, including those caused by a
            // double space (StringSplitOptions.None keeps the empty entries), leave both fields
            // empty.
            var names = data.AdjusterName.Split(new[] { " " }, StringSplitOptions.None);
            reply.SigningAdjuster_FirstName = names.Length == 2 ? names[0] : string.Empty;
            reply.SigningAdjuster_LastName = names.Length == 2 ? names[1] : names.Length == 1 ? names[0] : string.Empty;
            reply.NameOfAdjusterOnPDF = data.AdjusterName;
            return reply;
        }

        /// <summary>
        /// Builds an OCF23 reply with one other-goods-and-services line per entry, priced at its
        /// MaxFee.
        /// </summary>
        private static ArBase PrepareReply(ReportOcf23 data)
        {
            var reply = new ArOCF23
            {
                Adjuster_Response_Date = DateTime.Now,
                Submission_Date = DateTime.Now,
                Document_Status = "Partially Approved",
                HCAI_Document_Number = data.HcaiDocumentNumber
            };

            foreach (OtherServicesInfo si in data.OtherServices)
                reply.OCF23_OtherGS_LineItem.Add(
                    new OtherGSLineItemAR
                    {
                        PMSGSKey = string.Format("{0}",si.ItemOrder),
                        LineCost = (decimal)si.MaxFee
                    });

            // Writes the approved total back into the report as the two subtotals added together
            // and rounded to two decimals.
            data.TotalApproved = (data.SubtotalOtherGsApproved + data.PreApprovedSubtotalApproved).RoundTo(2);

            reply.OCF23_InsurerTotals_SubTotalOtherGoodsandServices_Approved = (decimal)data.SubtotalOtherGsApproved;
            reply.OCF23_InsurerTotals_SubTotalPreApproved_Approved = (decimal)data.PreApprovedSubtotalApproved;
            reply.OCF23_InsurerTotals_AutoInsurerTotal_Approved = (decimal)data.TotalApproved;

            // Uses the same one-or-two-word name split as the OCF18 builder.
            var names = data.AdjusterName.Split(new[] { " " }, StringSplitOptions.None);
            reply.SigningAdjuster_FirstName = names.Length == 2 ? names[0] : string.Empty;
            reply.SigningAdjuster_LastName = names.Length == 2 ? names[1] : names.Length == 1 ? names[0] : string.Empty;
            reply.NameOfAdjusterOnPDF = data.AdjusterName;
            return reply;
        }
        
        /// <summary>
        /// Builds a Form1 attendant-care reply. The claimant details come from the case record in
        /// the database, and the ACS items and cost lines come from three fixed parts.
        /// </summary>
        private static ArBase PrepareReply(UniversalCPR dbContext, ReportForm1 data)
        {
            var reply = new ArForm1
            {
                Adjuster_Response_Date = DateTime.Now,
                Submission_Date = DateTime.Now,
                Document_Status = "Partially Approved",
                In_Dispute = FlagEnum.No
            };

            var names = data.AdjusterName.Split(new[] { " " }, StringSplitOptions.None);
            reply.SigningAdjuster_FirstName = names.Length == 2 ? names[0] : string.Empty;
            reply.SigningAdjuster_LastName = names.Length == 2 ? names[1] : names.Length == 1 ? names[0] : string.Empty;

            reply.Form1_ArchivalStatus = "";

            // Takes the first Client_Case whose CaseID matches. If there is none, the claimant is
            // left as an empty PersonModel.
            var c = dbContext.Client_Case.FirstOrDefault(cc => cc.CaseID == data.CaseId);
            if (c != null)
            {
                reply.Claimant = new PersonModel
                {
                    First_Name = c.Client.first_name,
                    Middle_Name = c.Client.middle_name,
                    Last_Name = c.Client.last_name,
                    Date_Of_Birth = c.Client.DOB,
                    Gender = HcaiDbWork.Gender(c.Client.gender).ToGender().GetValueOrDefault(),
                    Address1 = c.Client.HomeStreet,
                    Address2 = string.Empty,
                    City = c.Client.HomeCity,
                    Province = c.Client.ProvinceCode,
                    Postal_Code = c.Client.HomeZip
                };
            }
            else
            {
                reply.Claimant = new PersonModel();
            }
            reply.NameOfAdjusterOnPDF = data.AdjusterName;
            // Service data is matched by PartNumber 1 to 3, and rates by the PartName strings
            // "Part1" to "Part3". Either lookup may come back null.
            var servicePart1 = data.ServicesParts.FirstOrDefault(p => p.PartNumber == 1);
            var servicePart2 = data.ServicesParts.FirstOrDefault(p => p.PartNumber == 2);
            var servicePart3 = data.ServicesParts.FirstOrDefault(p => p.PartNumber == 3);

            var part1 = data.Parts.FirstOrDefault(p => p.PartName == "Part1");
            var part2 = data.Parts.FirstOrDefault(p => p.PartName == "Part2");
            var part3 = data.Parts.FirstOrDefault(p => p.PartName == "Part3");

            // Each call appends exactly one cost line, even for a missing part, so the reply
            // always ends with three cost lines in part order.
            AddServicePartToReply(servicePart1, part1, ref reply);
            AddServicePartToReply(servicePart2, part2, ref reply);
            AddServicePartToReply(servicePart3, part3, ref reply);

            // Both the calculated and the stated benefit receive the same sum of part benefits,
            // rounded to two decimals.
            reply.Form1_Costs_Approved_CalculatedBenefit =
                reply.Form1ApprovedCostLineItem.Sum(p => p.Costs_Approved_Part_Benefit).RoundTo(2);
            reply.Form1_Costs_Approved_Benefit =
                reply.Form1ApprovedCostLineItem.Sum(p => p.Costs_Approved_Part_Benefit).RoundTo(2);

            return reply;
        }

        /// <summary>
        /// Appends one ACS line per service item in the part, then one cost line for the part. The
        /// cost line keeps its default values when the part is null or has no items.
        /// </summary>
        private static void AddServicePartToReply(ServicePartInfo part, PartInfo partInfo, ref ArForm1 reply)
        {
            var line = new AdjusterResponseForm1ApprovedCostLineItem();
            if (part != null && part.ServiceParts.Any())
            {
                foreach (ServicePart sp in part.ServiceParts)
                {
                    AdjusterResponseForm1AcsLineItem acsLine =
                        new AdjusterResponseForm1AcsLineItem();
                    // The line is added before its fields are set; this works because the list
                    // holds a reference to the same object.
                    reply.Form1AcsLineItem.Add(acsLine);
                    // The ACS item ID serves both as the PMS line key and as the item ID.
                    acsLine.AttendantCareServices_Item_PMSLineItemKey = sp.ACSItemID;
                    acsLine.AttendantCareServices_Item_ACSItemID = sp.ACSItemID;
                    acsLine.AttendantCareServices_Item_Approved_Minutes =
                        string.Format("{0}", sp.ApprovedNumberOfMinutes);
                    acsLine.AttendantCareServices_Item_Approved_TimesPerWeek =
                        string.Format("{0}", sp.ApprovedTimesPerWeek);
                    acsLine.AttendantCareServices_Item_Approved_TotalMinutes =
                        string.Format("{0}", sp.ApprovedNumberOfMinutes * sp.ApprovedTimesPerWeek);
                    acsLine.AttendantCareServices_Item_Approved_ReasonCode = string.Empty;
                    acsLine.AttendantCareServices_Item_Approved_ReasonDescription = string.Empty;
                    // An item is marked declined ("Y") when its approved minutes times weekly
                    // frequency is zero or less; otherwise the flag stays empty.
                    acsLine.AttendantCareServices_Item_Approved_IsItemDeclined =
                        sp.ApprovedNumberOfMinutes * sp.ApprovedTimesPerWeek > 0 ? string.Empty : "Y";
                    acsLine.AttendantCareServices_Item_Description = string.Empty;
                    acsLine.AttendantCareServices_Item_Approved_ReasonCode = string.Empty;
                }

                // Each item's weekly hours are its minutes × times per week / 60, rounded to five
                // places, and these are summed and rounded again. For example, 30 min × 7 = 210
                // gives 3.5 hours, and 45 × 2 = 90 gives 1.5, so the total is 5.0.
                line.Costs_Approved_Part_WeeklyHours = (decimal) part.ServiceParts
                    .Sum(sp => (sp.ApprovedNumberOfMinutes * sp.ApprovedTimesPerWeek/60d).RoundTo(5)).RoundTo(5);
                // Monthly hours use 4.3 weeks per month, rounded to four places, so 5.0 weekly
                // hours become 21.5.
                line.Costs_Approved_Part_MonthlyHours =
                    (line.Costs_Approved_Part_WeeklyHours * (decimal) 4.3).RoundTo(4);
                line.Costs_Approved_Part_HourlyRate = (decimal) (partInfo?.ApprovedHourlyRate ?? 0);
                // The benefit is monthly hours times the part's approved hourly rate, or 0 when
                // the part has no PartInfo, rounded to two places. For example, 21.5 × 15 =
                // 322.50.
                line.Costs_Approved_Part_Benefit = (line.Costs_Approved_Part_MonthlyHours *
                                                    (decimal) (partInfo?.ApprovedHourlyRate ?? 0)).RoundTo(2);
            }

            // The cost line is added whether or not any items were processed.
            reply.Form1ApprovedCostLineItem.Add(line);
        }
    }
}
