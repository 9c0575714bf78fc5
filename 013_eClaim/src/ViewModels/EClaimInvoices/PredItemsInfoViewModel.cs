using Client.Base.ViewModels;
using CustomElements.Commands;
using eClaim.Resources;
using eClaim.ViewModels.AbstractLayer;
using System.Windows;

namespace eClaim.ViewModels.EClaimInvoices
{
    /// <summary>
    /// Editable form for requested items; the read-only form shares its template dictionary.
    /// </summary>
    public class PredItemsInfoViewModel<T> : AbstractEclaimBelongingViewModel<T>
        where T : AbstractEclaimViewModel
    {
        public NamedModelCommand DeleteChargeCommand { get; }
    }
}
