/*
 * Computes a DateBox error message through a function supplied from outside, and marks the
 * behavior valid only when that function returns null. After its own check, Validate can re-run
 * the same check on peer behaviors that the ValidationManager reports for the same Group, so
 * related fields refresh together. Peers are matched by a shared ManagementGroup name or, when
 * none is set, by an equal AutoErrorMessageMethod delegate. Peers run only their OwnValidate and
 * not Validate, so the fan-out stops after one level instead of bouncing back to this behavior.
 */
using CustomElements.Controls;
using CustomElements.Validation.Management;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace CustomElements.Behaviors.Validation
{
    public class DateBoxAutoErrorMessageBehavior : AbstractLayer.DateBoxValidationBehavior, IAutoErrorMessageBehavior
    {
        public static readonly DependencyProperty ValidationObjectProperty =
            DependencyProperty.Register(nameof(ValidationObject), typeof(Object),
                typeof(DateBoxAutoErrorMessageBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty AutoErrorMessageMethodProperty =
            DependencyProperty.Register(nameof(AutoErrorMessageMethod), typeof(Func<String, object, String>),
                typeof(DateBoxAutoErrorMessageBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ManageSameBehaviorsProperty =
            DependencyProperty.Register(nameof(ManageSameBehaviors), typeof(Boolean),
                typeof(DateBoxAutoErrorMessageBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty ManageAsynchronouslyProperty =
            DependencyProperty.Register(nameof(ManageAsynchronously), typeof(Boolean),
                typeof(DateBoxAutoErrorMessageBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty ManagementGroupProperty =
            DependencyProperty.Register(nameof(ManagementGroup), typeof(String),
                typeof(DateBoxAutoErrorMessageBehavior), new PropertyMetadata(null));

        public object ValidationObject
        {
            get => GetValue(ValidationObjectProperty);
            set => SetValue(ValidationObjectProperty, value);
        }

        public Func<String, object, String> AutoErrorMessageMethod
        {
            get => (Func<String, object, String>)GetValue(AutoErrorMessageMethodProperty);
            set => SetValue(AutoErrorMessageMethodProperty, value);
        }

        public bool ManageSameBehaviors
        {
            get => (bool)GetValue(ManageSameBehaviorsProperty);
            set => SetValue(ManageSameBehaviorsProperty, value);
        }

        public bool ManageAsynchronously
        {
            get => (bool)GetValue(ManageAsynchronouslyProperty);
            set => SetValue(ManageAsynchronouslyProperty, value);
        }

        public string ManagementGroup
        {
            get => (String) GetValue(ManagementGroupProperty);
            set => SetValue(ManagementGroupProperty, value);
        }

        public override void Validate()
        {
            this.OwnValidate();

            if (this.ManageSameBehaviors)
            {
                this.SetSameBehaviors();
            }
        }

        /// <summary>
        /// Only a null result counts as valid. Any other string, even an empty one, becomes
        /// ErrorMessage and sets IsValid to false. A missing function yields a fixed error text
        /// instead of throwing.
        /// </summary>
        public void OwnValidate()
        {
            String error = this.AutoErrorMessageMethod == null
                ? "AutoErrorMessageMethod is not assigned"
                : this.AutoErrorMessageMethod.Invoke(this.AssociatedObject.Text, this.ValidationObject);

            if (error == null)
            {
                this.ErrorMessage = string.Empty;
                this.IsValid = true;
            }
            else
            {
                this.ErrorMessage = error;
                this.IsValid = false;
            }
        }

        /// <summary>
        /// The argument "itself" asks for this behavior's own check only, skipping both the base
        /// handling and the peer fan-out in Validate. The null check covers a command that arrives
        /// while no control is attached.
        /// </summary>
        protected override void ValidationCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (e.Argument as string == "itself")
            {
                if (this.AssociatedObject != null) this.OwnValidate();
                return;
            }

            base.ValidationCommand_Executed(sender, e);
        }

        /// <summary>
        /// Without a ManagementGroup, peers are behaviors whose AutoErrorMessageMethod equals this
        /// one. Delegate equality compares target and method, so two delegates wrapping the same
        /// method on the same object match. With a ManagementGroup, only the group name is
        /// compared. Peers asking for asynchronous handling are queued on this behavior's
        /// Dispatcher at DataBind priority; the others run inline, in the order the query yields
        /// them.
        /// </summary>
        private void SetSameBehaviors()
        {
            var behaviors = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), Group)
                .OfType<IAutoErrorMessageBehavior>()
                .Where(item => item != this);

            if (String.IsNullOrEmpty(ManagementGroup))
            {
                behaviors = behaviors.Where(item => item.AutoErrorMessageMethod == AutoErrorMessageMethod);
            }
            else
            {
                behaviors = behaviors.Where(item => item.ManagementGroup == ManagementGroup);
            }

            foreach (var autoError in behaviors)
            {
                if (autoError.ManageAsynchronously)
                    this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind,
                        new Action(autoError.OwnValidate));
                else autoError.OwnValidate();
            }
        }
    }
}
