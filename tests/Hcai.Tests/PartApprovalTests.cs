/*
 * Builds a two-line OCF18 plan and checks, through EditOcf18Vm, how approved quantities set in the
 * editor reach the report's approved subtotals and its CheckIsApproved and CheckIsNotApproved
 * results. Each test makes its own report and view model, so no state carries from one test to the
 * next.
 */
using System;
using Hcai.Report.Model.Common;
using Hcai.Report.Model.Ocf18;
using Hcai.Vm;
using Xunit;

namespace Hcai.Tests
{
    /// <summary>
    /// The partial approval job: the amounts editor starts from the proposed figures, the user
    /// lowers approved lines, and the report then decides approved, partly or not approved.
    /// </summary>
    public class PartApprovalTests
    {
        private static ReportOcf18 Plan()
        {
            // The header subtotals are the sums of the two lines built below: quantity 2 + 3 = 5
            // and amount 100 + 150 = 250.
            var report = new ReportOcf18 { OcfType = "OCF18", SubtotalProposedQty = 5, SubtotalProposedAmount = 250 };
            // Each line's proposed amount is its quantity times its rate: 2 × 50 = 100 here and 3
            // × 50 = 150 on the next line.
            report.ServiceDescriptions.Add(new ServiceDescription { Code = "A1", ProposedQty = 2, ProposedRate = 50, ProposedAmount = 100, FirstServiceDate = DateTime.Today });
            report.ServiceDescriptions.Add(new ServiceDescription { Code = "B2", ProposedQty = 3, ProposedRate = 50, ProposedAmount = 150, FirstServiceDate = DateTime.Today });
            return report;
        }

        [Fact]
        public void Editor_starts_fully_approved_and_lowered_lines_make_it_partial()
        {
            var report = Plan();
            var vm = new EditOcf18Vm(report);

            // This is checked right after the view model is built, with nothing edited, so
            // building the editor alone leaves the report counted as approved with the full 250.
            Assert.True(report.CheckIsApproved());
            Assert.Equal(250, vm.SubtotalApprovedAmount);

            // Lowers line B2 from 3 to 1. The approved quantity becomes 2 + 1 = 3 and the amount
            // becomes 100 + 1 × 50 = 150.
            vm.ServiceDescriptions[1].ApprovedQty = 1;

            Assert.Equal(3, vm.SubtotalApprovedQty);
            Assert.Equal(150, vm.SubtotalApprovedAmount);
            // The edit made through the view model shows up in the report itself, which now counts
            // as neither approved nor not approved.
            Assert.False(report.CheckIsApproved());
            Assert.False(report.CheckIsNotApproved());
        }

        [Fact]
        public void All_lines_at_zero_is_not_approved()
        {
            var report = Plan();
            var vm = new EditOcf18Vm(report);

            foreach (var line in vm.ServiceDescriptions)
            {
                line.ApprovedQty = 0;
            }

            Assert.Equal(0, vm.SubtotalApprovedQty);
            // With every approved quantity at zero, the report gives the not-approved result.
            Assert.True(report.CheckIsNotApproved());
            Assert.False(report.CheckIsApproved());
        }
    }
}
