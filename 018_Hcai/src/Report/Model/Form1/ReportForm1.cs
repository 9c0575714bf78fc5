/*
 * Models the Form 1 attendant-care report. ServicesParts groups per-service minute entries under
 * numbered parts with integer subtotals, and Parts holds each part's monthly hours, hourly rate
 * and benefit. SetApproved copies each proposed figure into its approved twin. CheckIsApproved
 * compares the pairs, exactly for integers and within a tolerance for doubles. CheckIsNotApproved
 * tests the approved subtotals and benefits for zero. The Part1Services to Part3Services lists and
 * the Subtotal1 to Subtotal3 properties are not touched by any of these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hcai.Report.Model.Form1
{
    /// <summary>
    /// Holds one part's money figures. CheckIsApproved compares rate and benefit within 0.01, but
    /// hours within 0.0001.
    /// </summary>
    public class PartInfo
    {
        public string PartName { get; set; }
        // Part Subtotal
        public double ProposedTotalMonthHours { get; set; }

        // OcfCostInformation -> CareHourlyRate
        public double ProposedHourlyRate { get; set; }

        // ProposedTotalMonthHours * ProposedHourlyRate
        public double ProposedMonthlyCareBenefit { get; set; }

        public double ApprovedTotalMonthHours { get; set; }
        public double ApprovedHourlyRate { get; set; }
        public double ApprovedMonthlyCareBenefit { get; set; }
        public string AdjusterReason { get; set; }
    }


    public class ReportForm1 : ReportOcfBase
    {
        #region Public Properties


        // Requested monthly amount of Care 
        // = Sum (Proposed | Approved) ApprovedMonthlyCareBenefit;
        public double TotalProposedMonthlyCareBenefit { get; set; }

        // AdjTotalCostsApprovedBenefit, AdjCareBenefit = TotalApprovedMonthlyCareBenefit
        public double TotalApprovedMonthlyCareBenefit { get; set; }


        // AdjTotalCostsApprovedBenefit ..., 
        // TotalCostsApprovedBenefit + TotalApprovedMonthlyCareBenefit
        public double TotalCostsApprovedBenefit { get; set; }


        // Costs Approved Answer
        public string CostsApprovedReasonCode { get; set; }
        public string CostsApprovedReasonDescription { get; set; }

        // 18.2 Explanation the MIC/MVA ---  OcfControl.csv - EOBCOMMENTS
        public String EobComments { get; set; }

        /// <summary>
        /// Part1Info, Part2Info and Part3Info have no setter and return fixed text that differs
        /// only in the part number.
        /// </summary>
        public String Part1Info => "Part1: Attendant Care";

        // OcfFormInformation :: CareProvisionInfo
        // Total number of Hours (Note:30 days / month mean 4.285 week  per month not 4.00)
        public int Subtotal1Proposed { get; set; }
        public int Subtotal1Approved { get; set; }



        public String Part2Info => "Part2: Attendant Care";
        // Total number of Hours (Note:30 days / month mean 4.285 week  per month not 4.00)
        public int Subtotal2Proposed { get; set; }
        public int Subtotal2Approved { get; set; }


        public String Part3Info => "Part3: Attendant Care";
        // Total number of Hours (Note:30 days / month mean 4.285 week  per month not 4.00)
        public int Subtotal3Proposed { get; set; }
        public int Subtotal3Approved { get; set; }

        /// <summary>
        /// ServicesParts and Parts are get-only and initialised, so they are never null and the
        /// approval methods can enumerate them directly; callers add to the lists rather than
        /// replace them.
        /// </summary>
        public List<ServicePartInfo> ServicesParts { get; } = new List<ServicePartInfo>();

        public List<PartInfo> Parts { get; } = new List<PartInfo>();

        /// <summary>
        /// Unlike ServicesParts, the per-part service lists are settable and can be replaced with
        /// null; none of the approval methods reads them.
        /// </summary>
        public List<ServicePart> Part1Services { get; set; } = new List<ServicePart>();

        public List<ServicePart> Part2Services { get; set; } = new List<ServicePart>();

        public List<ServicePart> Part3Services { get; set; } = new List<ServicePart>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies values at both levels: each service's minutes, times per week and weekly total
        /// plus each part's subtotal, then each PartInfo's rate, hours and benefit. ApprovedReason
        /// and AdjusterReason are left as they were.
        /// </summary>
        public override void SetApproved()
        {
            foreach (ServicePartInfo part in ServicesParts)
            {
                foreach (ServicePart service in part.ServiceParts)
                {
                    service.ApprovedNumberOfMinutes = service.ProposedNumberOfMinutes;
                    service.ApprovedTimesPerWeek = service.ProposedTimesPerWeek;
                    service.ApprovedTotalMinutesPerWeek = service.ProposedTotalMinutesPerWeek;
                }

                part.SubtotalApproved = part.SubtotalProposed;
            }

            foreach (PartInfo part in Parts)
            {
                part.ApprovedHourlyRate = part.ProposedHourlyRate;
                part.ApprovedTotalMonthHours = part.ProposedTotalMonthHours;
                part.ApprovedMonthlyCareBenefit = part.ProposedMonthlyCareBenefit;
            }
        }

        public override bool CheckIsApproved()
        {
            // Integer fields must match exactly. With an empty ServicesParts, All returns true and
            // the decision falls through to Parts.
            if (!ServicesParts.All(s => s.SubtotalApproved == s.SubtotalProposed &&
                                        s.ServiceParts.All(p => p.ApprovedTotalMinutesPerWeek == p.ProposedTotalMinutesPerWeek &&
                                                                p.ApprovedNumberOfMinutes == p.ProposedNumberOfMinutes &&
                                                                p.ApprovedTimesPerWeek == p.ProposedTimesPerWeek)))
                return false;

            // Rate and benefit pass within 0.01 and hours within 0.0001. For example, approved
            // hours of 120.00005 against proposed 120 pass, while 120.001 fails.
            return Parts.All(p => Math.Abs(p.ApprovedHourlyRate - p.ProposedHourlyRate) < 0.01 &&
                                  Math.Abs(p.ApprovedTotalMonthHours - p.ProposedTotalMonthHours) < 0.0001) && // because 0.0001 * rate <= 0.01
                   Parts.All(p => Math.Abs(p.ApprovedMonthlyCareBenefit - p.ProposedMonthlyCareBenefit) < 0.01);
        }

        /// <summary>
        /// Approved hours and rates are not examined. Empty lists make this return true, and on
        /// all-zero data CheckIsApproved is true as well.
        /// </summary>
        public override bool CheckIsNotApproved()
        {
            if (!ServicesParts.All(s => s.SubtotalApproved == 0))
                return false;

            return Parts.All(p => p.ApprovedMonthlyCareBenefit < 0.01);
        }

        #endregion
    }

    /// <summary>
    /// One service row within a part. SetApproved copies its three integer proposed values but
    /// leaves ApprovedReason unchanged.
    /// </summary>
    public class ServicePart
    {
        public String ACSItemID { get; set; }

        public string ServiceName { get; set; }

        public int ProposedNumberOfMinutes { get; set; }
        public int ProposedTimesPerWeek { get; set; }
        public int ProposedTotalMinutesPerWeek { get; set; }


        public int ApprovedNumberOfMinutes { get; set; }
        public int ApprovedTimesPerWeek { get; set; }
        public int ApprovedTotalMinutesPerWeek { get; set; }
        public String ApprovedReason { get; set; }
    }

    /// <summary>
    /// Groups ServiceParts under a PartNumber. Its integer subtotals are compared exactly by
    /// CheckIsApproved and tested against 0 by CheckIsNotApproved.
    /// </summary>
    public class ServicePartInfo
    {
        public int PartNumber { get; set; }
        public string PartInfo { get; set; }
        public int SubtotalProposed { get; set; }
        public int SubtotalApproved { get; set; }
        public List<ServicePart> ServiceParts { get; set; } = new List<ServicePart>();
    }
}
