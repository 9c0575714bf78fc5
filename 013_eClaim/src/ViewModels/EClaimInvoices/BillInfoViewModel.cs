/*
 * Editable bill information panel for an eClaim owner. It carries a starting invoice number as a
 * bindable dependency property and shows the editable template from the same dictionary the
 * read-only panel uses.
 */
using Client.Base.ViewModels;
using eClaim.ViewModels.AbstractLayer;
using eClaim.Resources;
using Client.Base.ViewModels.AbstractLayer;
using System.Windows;
using CustomElements.Commands;
using eClaim.Dialogs;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimInvoices
{
    public class BillInfoViewModel<T> : AbstractEclaimBelongingViewModel<T> where T : AbstractEclaimViewModel
    {

        /// <summary>
        /// Registered with no metadata, so an unset value reads as the double default of 0.
        /// </summary>
        public static readonly DependencyProperty StartInvoiceNumberProperty = DependencyProperty.Register("StartInvoiceNumber", typeof(double), typeof(BillInfoViewModel<T>), null);

        public BillInfoViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance, double nInvoice = 0) : base(ownerWindow, tableOfContentViewModelViewManager, instance)
        {
            // The optional argument defaults to 0, so callers that omit it get the same value as
            // an unset property.
            StartInvoiceNumber = nInvoice;
            TemplatesResourceDictionary = "EClaimInvoices/BelongingViews/BillInfoView.xaml";
            ViewTemplate = "BillInfoViewTemplate";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
        }

        public double StartInvoiceNumber
        {
            get { return (double)GetValue(StartInvoiceNumberProperty); }
            set { SetValue(StartInvoiceNumberProperty, value); }
        }
    }
}
