/*
 * Holds the backend report for each form view model and calls SetApproved on it before any derived
 * constructor builds its item wrappers.
 */
using Hcai.Report.Model;
using Veldenia.Models.AbstractLayer;

namespace Hcai.Vm
{
    public abstract class EditOcfBaseVm : AbstractEntity
    {
        public abstract void Recalculate();

        protected ReportOcfBase BackendBase { get; }

        protected EditOcfBaseVm(ReportOcfBase backend)
        {
            BackendBase = backend;
            BackendBase.SetApproved();
        }
    }
}
