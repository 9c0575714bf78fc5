/*
 * Base view model that ties a screen to its IViewModelManager and mirrors the validation state of
 * the owner window's validation group into ErrorInfo and NoErrors. The constructor subscribes to
 * ValidationManager.ValidationChanged and Dispose removes that subscription, so each instance has
 * to be disposed when it is replaced or closed.
 */
using CustomElements.Validation.Management;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace UO_Recycle_Bin.ViewModels.AbstractLayer
{
    public abstract class AbstractAssociatedViewModel : AbstractViewModel, IDisposable
    {
        #region Members
        protected IViewModelManager ViewModelManager { get; }
        #endregion

        #region Custom Dependency Properties
        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register(nameof(ErrorInfo), typeof(String), typeof(AbstractAssociatedViewModel), new PropertyMetadata());
        public String ErrorInfo
        {
            get => (String)GetValue(ErrorInfoProperty);
            set => SetValue(ErrorInfoProperty, value);
        }

        /// <summary>
        /// Starts true, so a form counts as valid until the first validation change for the owner
        /// window's group arrives.
        /// </summary>
        public static readonly DependencyProperty NoErrorsProperty = DependencyProperty.Register(nameof(NoErrors), typeof(Boolean), typeof(AbstractAssociatedViewModel), new PropertyMetadata(true));
        public Boolean NoErrors
        {
            get => (Boolean)GetValue(NoErrorsProperty);
            set => SetValue(NoErrorsProperty, value);
        }
        
        public String ExternalSearchWatermarkText { get; protected set; }
        #endregion

        #region Constructor
        protected AbstractAssociatedViewModel(IViewModelManager viewModelManager)
        {
            ViewModelManager = viewModelManager;
            ValidationManager.ValidationChanged += ValidationManager_ValidationChanged;
        }
        #endregion

        #region Methods
        public virtual void Dispose()
        {
            ValidationManager.ValidationChanged -= ValidationManager_ValidationChanged;
        }
        /// <summary>
        /// Ignores a change unless the owner window is a validation group container and the sender
        /// is a validation behavior in that window's group; a container with a null group accepts
        /// behaviors from any group.
        /// </summary>
        protected virtual void ValidationManager_ValidationChanged(object sender, EventArgs e)
        {
            IValidationGroupContainer container = ViewModelManager.OwnerWindow as IValidationGroupContainer;
            if (container == null) return;

            IValidationBehavior behavior = sender as IValidationBehavior;
            if (behavior == null) return;

            if (container.ValidationGroup != null && container.ValidationGroup != behavior.Group) return;

            IEnumerable<String> siblingErrors = ValidationManager.GetSiblingErrors(behavior);
            List<String> allErrors = ValidationManager.GetAllErrors(container.ValidationGroup).ToList();

            // Shows the sender's own error when it is invalid, otherwise the last sibling error,
            // otherwise the last error in the group. For example, a valid field whose siblings
            // report errors A then B shows B; with no errors at all, ErrorInfo becomes null and
            // NoErrors true.
            ErrorInfo = (!behavior.IsValid) ? behavior.ErrorMessage : (siblingErrors.LastOrDefault() ?? allErrors.LastOrDefault());
            NoErrors = !allErrors.Any();
        }
        #endregion
    }
}
