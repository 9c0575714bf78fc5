/*
 * Presents a Form1 report as two linked lists: service groups, each holding per-service minute
 * approvals, and parts, each holding monthly hours, hourly rate and care benefit. Calculate links
 * them by matching each part to the group whose number forms its name and turning that group's
 * approved minutes into monthly hours. Edits further down call Recalculate, which reruns this step
 * without touching rates. Each part's change of hours or rate then pushes its benefit and the
 * overall total into the backend report.
 */
using Hcai.Vm.Form1;
using System.Collections.ObjectModel;
using System.Linq;
using HcaiModel = Hcai.Report.Model.Form1;
using VmModel = Hcai.Vm.Form1;
using Hcai.Vm.Common;
using Hcai.Report.Model.Common;
using Veldenia.Models;

namespace Hcai.Vm
{
    public class EditForm1Vm : EditOcfBaseVm
    {
        private PartInfoVm _selectedPartInfo;

        public Hcai.Report.Model.Form1.ReportForm1 Backend => BackendBase as Hcai.Report.Model.Form1.ReportForm1;
        public ObservableCollection<ServicePartInfoVm> ServiceByParts { get; } = new ObservableCollection<ServicePartInfoVm>();
        public ObservableCollection<PartInfoVm> Parts { get; } = new ObservableCollection<PartInfoVm>();

        public EditForm1Vm(Hcai.Report.Model.Form1.ReportForm1 backend)
            : base(backend)
        {
            foreach (var item in Backend.ServicesParts)
            {
                ServiceByParts.Add(new ServicePartInfoVm(this, item));
            }

            foreach (var item in Backend.Parts)
            {
                Parts.Add(new PartInfoVm(this, item));
            }

            // This runs after both lists exist; the service groups built earlier already triggered
            // Recalculate while Parts was still empty. Passing true also sets each approved rate.
            Calculate(true);
        }

        private void Calculate(bool full)
        {
            foreach (var partInfo in Parts)
            {
                // A part named "Part2" pairs with the group whose PartNumber is 2; a part with no
                // such group gets zero hours.
                var servicePartInfo = ServiceByParts.FirstOrDefault((p) => partInfo.PartName == string.Format("Part{0}", p.PartNumber));
                if (servicePartInfo != null)
                {
                    // Example: 30 minutes three times a week is 90 minutes, or 1.5 hours, and
                    // times 4.3 gives 6.45 monthly hours. This is summed over all of the group's
                    // services.
                    partInfo.ApprovedTotalMonthHours = servicePartInfo.ServiceParts.Any() ? (servicePartInfo.ServiceParts.Sum((sp) => (((sp.ApprovedNumberOfMinutes * sp.ApprovedTimesPerWeek) / 60.0).RoundTo(5) * 4.3).RoundTo(4)).RoundTo(4)) : 0;
                }
                else
                {
                    partInfo.ApprovedTotalMonthHours = 0;
                }

                // Only a full pass copies the proposed rate, so later recalculations keep any rate
                // the user has edited.
                if(full)
                    partInfo.ApprovedHourlyRate = partInfo.ApprovedTotalMonthHours > 0 ? partInfo.ProposedHourlyRate : 0;
            }

            TotalApprovedMonthlyCareBenefit = Parts.Sum((p) => p.ApprovedMonthlyCareBenefit).RoundTo(2);
        }

        public override void Recalculate()
        {
            Calculate(false);
        }

        public double TotalProposedMonthlyCareBenefit => Backend.TotalProposedMonthlyCareBenefit;
        public double TotalApprovedMonthlyCareBenefit
        {
            get => Backend.TotalApprovedMonthlyCareBenefit;
            set
            {
                Backend.TotalApprovedMonthlyCareBenefit = value;
                RaisePropertyChanged("TotalApprovedMonthlyCareBenefit");
            }
        }

        public PartInfoVm SelectedPartInfo
        {
            get => _selectedPartInfo;
            set
            {
                if (_selectedPartInfo == value)
                    return;

                if (_selectedPartInfo != null)
                    _selectedPartInfo.IsSelected = false;

                _selectedPartInfo = value;
                RaisePropertyChanged("SelectedPartInfo");

                if (_selectedPartInfo != null)
                    _selectedPartInfo.IsSelected = true;
            }
        }
    }
}
