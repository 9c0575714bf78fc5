/*
 * Base for table-of-contents view models that belong to an owning window view model of type T. The
 * owner is kept in a dependency property so bindings can reach it.
 */
using System.Windows;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;

namespace eClaim.ViewModels.AbstractLayer
{
    public abstract class AbstractEclaimBelongingViewModel<T> : TableOfContentsViewModel
        where T : SeparateWindowViewModel
    {
        #region Constants

        protected const string TemplateResourceDictionaryPath = "EClaimInvoices/BelongingViews/";

        #endregion

        #region Dependency Propertyties

        /// <summary>
        /// The property is registered under the name "Owner", which the Owner accessor below reads
        /// and writes.
        /// </summary>
        public static readonly DependencyProperty ParentProperty =
            DependencyProperty.Register("Owner", typeof(T), typeof(AbstractEclaimBelongingViewModel<T>), new PropertyMetadata(null));

        #endregion

        #region Properties

        public T Owner
        {
            get => (T) GetValue(ParentProperty);
            set => SetValue(ParentProperty, value);
        }

        #endregion

        #region Constructors

        protected AbstractEclaimBelongingViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager, object instance) 
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // The explicit cast throws InvalidCastException when instance is not null and not a T.
            // A null instance leaves Owner null.
            Owner = (T)instance;
        }

        #endregion
    }
}
