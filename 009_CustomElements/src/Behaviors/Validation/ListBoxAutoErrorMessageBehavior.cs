/*
 * Attaches to a ListBox and validates it through a caller-supplied delegate that always receives
 * an empty string as text, so the result depends on ValidationObject alone. A null result means
 * valid, and any other string becomes ErrorMessage. Validate runs OwnValidate and then, when
 * ManageSameBehaviors is set, re-runs OwnValidate on peer behaviors that ValidationManager finds
 * in the same Group. Peers receive only OwnValidate, so no cascade goes deeper than one level.
 */
using System.Windows;

using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomElements.Validation.Management;

using System;
using System.Linq;
using System.Windows.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class ListBoxAutoErrorMessageBehavior : ListBoxValidationBehavior, IAutoErrorMessageBehavior
    {
        /// <summary>
        /// The sole meaningful input to the delegate, for example the selection or bound list to
        /// inspect.
        /// </summary>
        public static readonly DependencyProperty ValidationObjectProperty = DependencyProperty.Register("ValidationObject", typeof(object), typeof(ListBoxAutoErrorMessageBehavior));
        public object ValidationObject
        {
            get { return GetValue(ValidationObjectProperty); }
            set { SetValue(ValidationObjectProperty, value); }
        }

        public static readonly DependencyProperty AutoErrorMessageMethodProperty = DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(ListBoxAutoErrorMessageBehavior));
        public Func<string, object, string> AutoErrorMessageMethod
        {
            get { return (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); }
            set { SetValue(AutoErrorMessageMethodProperty, value); }
        }

        public static readonly DependencyProperty ManageSameBehaviorsProperty = DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(ListBoxAutoErrorMessageBehavior));
        public bool ManageSameBehaviors
        {
            get { return (bool)GetValue(ManageSameBehaviorsProperty); }
            set { SetValue(ManageSameBehaviorsProperty, value); }
        }

        public static readonly DependencyProperty ManageAsynchronouslyProperty = DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(ListBoxAutoErrorMessageBehavior));
        /// <summary>
        /// SetSameBehaviors reads this flag on each peer to decide whether that peer's check is
        /// queued on the dispatcher.
        /// </summary>
        public bool ManageAsynchronously
        {
            get { return (bool)GetValue(ManageAsynchronouslyProperty); }
            set { SetValue(ManageAsynchronouslyProperty, value); }
        }


        public static readonly DependencyProperty ManagementGroupProperty = DependencyProperty.Register("ManagementGroup", typeof(string), typeof(ListBoxAutoErrorMessageBehavior));
        /// <summary>
        /// Selects which peers are revalidated. When it is null or empty, matching falls back to an
        /// equal AutoErrorMessageMethod delegate.
        /// </summary>
        public string ManagementGroup
        {
            get { return (string)GetValue(ManagementGroupProperty); }
            set { SetValue(ManagementGroupProperty, value); }
        }

        public override void Validate()
        {
            // This behavior's own state is settled before any peer is touched.
            OwnValidate();

            if (ManageSameBehaviors == true)
                SetSameBehaviors();
        }
        public void OwnValidate()
        {
            // The text argument is always empty. A missing delegate yields a fixed failure
            // message, so the list is never reported valid without a check.
            var errMsg = AutoErrorMessageMethod == default(Func<string, object, string>) ? "AutoErrorMessageMethod is not assigned" : AutoErrorMessageMethod(string.Empty, ValidationObject);
            // Only null counts as valid; an empty string returned by the delegate still leaves
            // IsValid false.
            if (errMsg == default(string))
            {
                ErrorMessage = string.Empty;
                IsValid = true;
            }
            else
            {
                ErrorMessage = errMsg;
                IsValid = false;
            }
        }


        /// <summary>
        /// Peers are the other IAutoErrorMessageBehavior instances in this Group; the deferred
        /// query is read only when the foreach enumerates it.
        /// </summary>
        void SetSameBehaviors()
        {

            var instances
                 = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), Group)
                .OfType<IAutoErrorMessageBehavior>()
                .Where(item => item != this);

            // Delegate equality compares target and method, so the same method on the same object
            // marks a peer.
            if (string.IsNullOrEmpty(ManagementGroup))
                instances = instances.Where(item => item.AutoErrorMessageMethod == AutoErrorMessageMethod);
            else
                instances = instances.Where(item => item.ManagementGroup == ManagementGroup);

            foreach (var instance in instances)
            {
                if (instance.ManageAsynchronously == true)
                {
                    // The call is queued at DataBind priority on this behavior's dispatcher, so
                    // the peer runs after the current call returns.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind,
                    (Action)(() =>
                    {
                        instance.OwnValidate();
                    }));
                }
                else
                {
                    instance.OwnValidate();
                }
            }

        }
        /// <summary>
        /// An "itself" argument validates only this behavior while a ListBox is attached. Any other
        /// argument goes to the base handler, including a non-string one, which becomes null.
        /// </summary>
        protected override void ValidationCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            string executeIndentify = e.Argument as string;
            if (executeIndentify == "itself")
            {
                if (this.AssociatedObject != default(ListBox))
                    OwnValidate();
            }
            else
            {
                base.ValidationCommand_Executed(sender, e);
            }

        }
    }
}
