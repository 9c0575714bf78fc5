/*
 * Base view model holding the owner window, a bindable template and an error flag. The constructor
 * subscribes to the static ValidationManager.ValidationChanged event; each event from the owner
 * window's validation group recomputes NoErrors. Because the event is static, it keeps a reference
 * to every instance until Dispose removes the handler, so Dispose must be called once the view
 * model is done.
 */
using System;
using System.Linq;
using System.Windows;
using CustomElements.Validation.Management;

namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// Root of the Client.Base view models: holds the owner window, the view template and the
    /// validation state of the owner window's validation group.
    /// </summary>
    public abstract class AbstractViewModel : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty ModelTemplateProperty = DependencyProperty.Register(nameof(ModelTemplate), typeof(DataTemplate), typeof(AbstractViewModel));

        /// <summary>
        /// The default is true, so a new view model counts as error-free until its group reports
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty NoErrorsProperty = DependencyProperty.Register(nameof(NoErrors), typeof(bool), typeof(AbstractViewModel), new PropertyMetadata(true));

        protected AbstractViewModel(Window ownerWindow)
        {
            OwnerWindow = ownerWindow;
            // This subscription is the one Dispose removes; without that, the instance stays
            // referenced and keeps handling events.
            ValidationManager.ValidationChanged += ValidationManager_ValidationChanged;
        }

        public Window OwnerWindow { get; }

        public DataTemplate ModelTemplate
        {
            get => (DataTemplate)GetValue(ModelTemplateProperty);
            set => SetValue(ModelTemplateProperty, value);
        }

        /// <summary>
        /// True while the owner window's validation group has no errors.
        /// </summary>
        public bool NoErrors
        {
            get => (bool)GetValue(NoErrorsProperty);
            set => SetValue(NoErrorsProperty, value);
        }

        public bool IsDisposed { get; private set; }

        public string DiscardChangesMessage { get; set; } = "All unsaved changes will be lost. Do you want to continue?";

        public string DiscardChangesHeader { get; set; } = "Discard changes";

        private void ValidationManager_ValidationChanged(object sender, EventArgs e)
        {
            // An owner window that is not an IValidationGroupContainer gives a null group, so
            // NoErrors then never changes.
            var group = (OwnerWindow as IValidationGroupContainer)?.ValidationGroup;
            // Events from behaviors of other groups are ignored, so one window's errors never
            // affect another's view model.
            if (!(sender is IValidationBehavior behavior) || group == null || behavior.Group != group)
                return;
            // The dependency property is set through Dispatcher.Invoke, on the thread that created
            // this object as WPF requires. The caller blocks until it is set.
            Dispatcher.Invoke(() => NoErrors = !ValidationManager.GetAllErrors(group).Any());
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
            ValidationManager.ValidationChanged -= ValidationManager_ValidationChanged;
        }
    }
}
