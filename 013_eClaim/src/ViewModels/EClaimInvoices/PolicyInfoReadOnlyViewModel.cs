namespace eClaim.ViewModels.EClaimInvoices
{
    using eClaim.ViewModels.AbstractLayer;

    /// <summary>
    /// View model for the <see cref="PolicyInfoReadOnlyViewModel{T}" />.
    /// </summary>
    /// <typeparam name="T">Generic type.</typeparam>
    public class PolicyInfoReadOnlyViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        /// <param name="tableOfContentViewModelViewManager">Table of content view model manager.</param>
        /// <param name="instance">Instance.</param>
        public PolicyInfoReadOnlyViewModel(System.Windows.Window ownerWindow, Client.Base.ViewModels.ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance)
            : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            // The template file and key name a resource in the XAML dictionary, so renaming either
            // there breaks the lookup below.
            this.TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/PolicyInfoView.xaml";
            this.ViewTemplate = "PolicyInfoReadOnlyViewTemplate";
            // The dictionary and template name must be set first, because the template is resolved
            // from both values.
            this.ModelTemplate = eClaim.Resources.ResourceHelper.GetViewModelTemplate(this.TemplatesResourceDictionary, this.ViewTemplate);
        }
    }
}
