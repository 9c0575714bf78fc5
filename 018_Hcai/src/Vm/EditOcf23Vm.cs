/*
 * Presents an OCF-23 report whose two approved subtotals the user edits directly and which are
 * written straight into the backend report.
 */
using Hcai.Report.Model.Ocf23;

namespace Hcai.Vm
{
    public class EditOcf23Vm : EditOcfBaseVm
    {
        public ReportOcf23 Backend => BackendBase as ReportOcf23;

        public EditOcf23Vm(ReportOcf23 backend)
            : base(backend)
        {
            Calculate();
        }

        /// <summary>
        /// Has no body, so both construction and Recalculate leave the backend values as they are.
        /// </summary>
        private void Calculate()
        {
        }

        public override void Recalculate()
        {
            Calculate();
        }

        public double SubtotalOtherGsApproved
        {
            get => Backend.SubtotalOtherGsApproved;
            // No recomputation follows; the value entered is the value stored.
            set
            {
                Backend.SubtotalOtherGsApproved = value;
                RaisePropertyChanged("SubtotalOtherGsApproved");
            }
        }
        public double PreApprovedSubtotalApproved
        {
            get => Backend.PreApprovedSubtotalApproved;
            set
            {
                Backend.PreApprovedSubtotalApproved = value;
                RaisePropertyChanged("PreApprovedSubtotalApproved");
            }
        }
    }
}
