namespace eClaim.ViewModels.EClaimInvoices
{
    using eClaim.ViewModels.AbstractLayer;

    /// <summary>
    /// View model for the <see cref="PolicyInfoViewModel{T}" />.
    /// </summary>
    /// <typeparam name="T">Generic type.</typeparam>
    public class PolicyInfoViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        /// <param name="tableOfContentViewModelViewManager">Table of content view model manager.</param>
        /// <param name="instance">Instance.</param>
        public PolicyInfoViewModel(System.Windows.Window ownerWindow, Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance)
            : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            // This shares its dictionary with the read-only variant; only the template key
            // differs, which selects the editable layout.
            this.TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PolicyInfoView.xaml";
            this.ViewTemplate = "PolicyInfoViewTemplate";
            // Resolved after the two names above are assigned, since the lookup reads both.
            this.ModelTemplate = eClaim.Resources.ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.ViewTemplate);
        }
    }
}
