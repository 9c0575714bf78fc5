/*
 * Attaches to a Border and judges it valid by passing ValidationText and ValidationObject to a
 * caller-supplied delegate: a null result means valid, and any other string becomes ErrorMessage.
 * Validate runs that check and, when ManageSameBehaviors is set, re-runs OwnValidate on peer
 * behaviors that ValidationManager finds in the same Group. OwnValidate is the entry point peers
 * use, and it never fans out, so one Validate reaches peers only one level deep. Both paths notify
 * ValidationManager when the message changes to a new non-empty value.
 */
using System.Windows;

using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomElements.Validation.Management;

using System;
using System.Linq;
using System.Windows.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class BorderAutoErrorMessageBehavior : BorderValidationBehavior, IAutoErrorMessageBehavior
    {
        public static readonly DependencyProperty ValidationObjectProperty = DependencyProperty.Register("ValidationObject", typeof(object), typeof(BorderAutoErrorMessageBehavior));
        public object ValidationObject
        {
            get { return GetValue(ValidationObjectProperty); }
            set { SetValue(ValidationObjectProperty, value); }
        }

        /// <summary>
        /// Delegate that receives the text and object to check. A null return marks the element
        /// valid; any other string, even an empty one, is stored as ErrorMessage and leaves IsValid
        /// false.
        /// </summary>
        public static readonly DependencyProperty AutoErrorMessageMethodProperty = DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(BorderAutoErrorMessageBehavior));
        public Func<string, object, string> AutoErrorMessageMethod
        {
            get { return (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); }
            set { SetValue(AutoErrorMessageMethodProperty, value); }
        }

        /// <summary>
        /// Only Validate reads this flag, so peers revalidated through OwnValidate do not
        /// revalidate their own peers.
        /// </summary>
        public static readonly DependencyProperty ManageSameBehaviorsProperty = DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(BorderAutoErrorMessageBehavior));
        public bool ManageSameBehaviors
        {
            get { return (bool)GetValue(ManageSameBehaviorsProperty); }
            set { SetValue(ManageSameBehaviorsProperty, value); }
        }

        /// <summary>
        /// SetSameBehaviors reads this flag on each peer, not on the caller, to decide whether that
        /// peer's OwnValidate is queued on the dispatcher or run inline.
        /// </summary>
        public static readonly DependencyProperty ManageAsynchronouslyProperty = DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(BorderAutoErrorMessageBehavior));
        public bool ManageAsynchronously
        {
            get { return (bool)GetValue(ManageAsynchronouslyProperty); }
            set { SetValue(ManageAsynchronouslyProperty, value); }
        }

        /// <summary>
        /// Selects which peers are revalidated. When it is null or empty, peers are matched by an
        /// equal AutoErrorMessageMethod delegate instead.
        /// </summary>
        public static readonly DependencyProperty ManagementGroupProperty = DependencyProperty.Register("ManagementGroup", typeof(string), typeof(BorderAutoErrorMessageBehavior));
        public string ManagementGroup
        {
            get { return (string)GetValue(ManagementGroupProperty); }
            set { SetValue(ManagementGroupProperty, value); }
        }

        /// <summary>
        /// When true, a run that changes ErrorMessage to a different non-empty value calls
        /// ValidationManager.RaiseValidationChanged.
        /// </summary>
        public static readonly DependencyProperty ForcibilityRaiseValidationChangedProperty = DependencyProperty.Register("RaiseValidationChangedIfErrorMessageChanged", typeof(bool), typeof(BorderValidationBehavior));
        public bool RaiseValidationChangedIfErrorMessageChanged
        {
            get { return (bool)GetValue(ForcibilityRaiseValidationChangedProperty); }
            set { SetValue(ForcibilityRaiseValidationChangedProperty, value); }
        }

        public override void Validate()
        {
            // Captured before the delegate runs so that the end of the method can tell whether the
            // message changed.
            var preErrorMessage = ErrorMessage;

            // A missing delegate counts as a failure with a fixed message, so an unconfigured
            // behavior never reports valid.
            var errMsg = AutoErrorMessageMethod == default(Func<string,object,string>) ? "AutoErrorMessageMethod is not assigned" : AutoErrorMessageMethod(ValidationText, ValidationObject);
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

            // Peers are revalidated before the notification below, so peers run inline already
            // hold their new state when listeners react.
            if (ManageSameBehaviors == true)
                SetSameBehaviors();

            // For example, "Required" changing to "Too long" raises the event. "Too long" repeated
            // does not, and neither does "Required" changing to "", so clearing an error sends no
            // notification.
            if (RaiseValidationChangedIfErrorMessageChanged == true &&
                ErrorMessage != string.Empty &&
                ErrorMessage != preErrorMessage)
                ValidationManager.RaiseValidationChanged(this);
        }
        /// <summary>
        /// Performs the same check as Validate but skips the peer fan-out. SetSameBehaviors on
        /// other behaviors calls this method, which is what keeps a cascade from looping.
        /// </summary>
        public void OwnValidate()
        {
            var preErrorMessage = ErrorMessage;

            var errMsg = AutoErrorMessageMethod == default(Func<string, object, string>) ? "AutoErrorMessageMethod is not assigned" : AutoErrorMessageMethod(ValidationText, ValidationObject);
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

            if (RaiseValidationChangedIfErrorMessageChanged == true &&
                ErrorMessage != string.Empty &&
                ErrorMessage != preErrorMessage)
                ValidationManager.RaiseValidationChanged(this);
        }

        /// <summary>
        /// Gathers the other IAutoErrorMessageBehavior instances registered in this Group. The
        /// query is deferred, so the registry is read only when the foreach enumerates it.
        /// </summary>
        void SetSameBehaviors()
        {

            var instances
                 = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), Group)
                .OfType<IAutoErrorMessageBehavior>()
                .Where(item => item != this);

            // Delegate equality compares target and method, so two behaviors bound to the same
            // method on the same object count as peers.
            if (string.IsNullOrEmpty(ManagementGroup))
                instances = instances.Where(item => item.AutoErrorMessageMethod == AutoErrorMessageMethod);
            else
                instances = instances.Where(item => item.ManagementGroup == ManagementGroup);

            foreach (var instance in instances)
            {
                if (instance.ManageAsynchronously == true)
                {
                    // The call is queued at DataBind priority on this behavior's dispatcher, so
                    // the peer validates after the current call returns rather than during it.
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
        /// An "itself" argument validates only this behavior, and only while it is attached. Any
        /// other argument goes to the base handler, including a non-string one, which `as` turns
        /// into null.
        /// </summary>
        protected override void ValidationCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            string executeIndentify = e.Argument as string;
            if (executeIndentify == "itself")
            {
                if (this.AssociatedObject != default(Border))
                    OwnValidate();
            }
            else
            {
                base.ValidationCommand_Executed(sender, e);
            }

        }
    }
}
