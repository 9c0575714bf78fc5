/*
 * Calls ValidationManager.ValidateElement for the attached element when it loads, when its
 * visibility changes, or on both, depending on Mode, which defaults to Both.
 */
using CustomElements.Validation.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interactivity;
using System;

namespace CustomElements.Behaviors.Validation
{
    public class ValidateImmediatelyBehavior : Behavior<FrameworkElement>
    {
        public enum ValidateImmediatelyMode
        {
            OnLoad = 0,
            OnVisibleChanged = 1,
            Both = 2
        }

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode),
                typeof(ValidateImmediatelyMode), typeof(ValidateImmediatelyBehavior),
                new PropertyMetadata(ValidateImmediatelyMode.Both));

        public ValidateImmediatelyMode Mode
        {
            get => (ValidateImmediatelyMode) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += ((sender, e) =>
            {
                if (this.Mode != ValidateImmediatelyMode.OnVisibleChanged)
                    ValidateAfterBindings();
            });

            AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
        }

        /// <summary>
        /// Mode OnLoad still validates when the element becomes visible, because a true NewValue
        /// alone passes the test. The other modes validate both when the element is shown and when
        /// it is hidden.
        /// </summary>
        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue || this.Mode != ValidateImmediatelyMode.OnLoad)
                ValidateAfterBindings();
        }

        /// <summary>
        /// The Task moves to a thread-pool thread only to post the call back through the Dispatcher
        /// at DataBind priority. Validation therefore runs on the UI thread, after work already
        /// queued at that priority or higher, rather than inside the Loaded or visibility handler
        /// itself.
        /// </summary>
        private void ValidateAfterBindings()
        {
            var t = new Task(() => 
            this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                new Action(() => ValidationManager.ValidateElement(this.AssociatedObject))));

            t.Start();
        }
    }
}
