/*
 * Attaches to a CheckBox and validates it by passing the text form of IsChecked, together with
 * ValidationObject, to a caller-supplied delegate; a null result means valid. Validate runs
 * OwnValidate and then, if ManageSameBehaviors is set, re-runs OwnValidate on matching peer
 * behaviors that ValidationManager finds within the same Group. Peers receive only OwnValidate, so
 * the fan-out never goes past one level. Unlike the Border variant, no change notification is
 * raised here.
 */
using System.Windows;

using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomElements.Validation.Management;

using System;
using System.Linq;

namespace CustomElements.Behaviors.Validation
{
    public class CheckBoxAutoErrorMessageBehavior : CheckBoxValidationBehavior, IAutoErrorMessageBehavior
    {
        /// <summary>
        /// The object handed to the delegate as its second argument, alongside the checked state.
        /// </summary>
        public static readonly DependencyProperty ValidationObjectProperty = DependencyProperty.Register("ValidationObject", typeof(object), typeof(CheckBoxAutoErrorMessageBehavior));
        public  object ValidationObject
        {
            get { return GetValue(ValidationObjectProperty); }
            set { SetValue(ValidationObjectProperty, value); }
        }

        public static readonly DependencyProperty AutoErrorMessageMethodProperty = DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(CheckBoxAutoErrorMessageBehavior));
        public Func<string, object, string> AutoErrorMessageMethod
        {
            get { return (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); }
            set { SetValue(AutoErrorMessageMethodProperty, value); }
        }

        public static readonly DependencyProperty ManageSameBehaviorsProperty = DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(CheckBoxAutoErrorMessageBehavior));
        public bool ManageSameBehaviors
        {
            get { return (bool)GetValue(ManageSameBehaviorsProperty); }
            set { SetValue(ManageSameBehaviorsProperty, value); }
        }

        public static readonly DependencyProperty ManageAsynchronouslyProperty = DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(CheckBoxAutoErrorMessageBehavior));
        public bool ManageAsynchronously
        {
            get { return (bool)GetValue(ManageAsynchronouslyProperty); }
            set { SetValue(ManageAsynchronouslyProperty, value); }
        }

        /// <summary>
        /// Selects which peers are revalidated. When it is null or empty, peers with an equal
        /// AutoErrorMessageMethod delegate are used instead.
        /// </summary>
        public static readonly DependencyProperty ManagementGroupProperty = DependencyProperty.Register("ManagementGroup", typeof(string), typeof(CheckBoxAutoErrorMessageBehavior));
        public string ManagementGroup
        {
            get { return (string)GetValue(ManagementGroupProperty); }
            set { SetValue(ManagementGroupProperty, value); }
        }

        public override void Validate()
        {
            // This behavior's own state is set first, so peers validated inline below run after
            // its result is known.
            OwnValidate();

            if (ManageSameBehaviors == true)
                SetSameBehaviors();
        }
        public void OwnValidate()
        {
            // IsChecked is a nullable bool, so the delegate sees "True", "False", or an empty
            // string for the indeterminate state. A missing delegate yields a fixed failure
            // message.
            var errMsg = AutoErrorMessageMethod == default(Func<string, object, string>) ? "AutoErrorMessageMethod is not assigned" : AutoErrorMessageMethod(AssociatedObject.IsChecked.ToString(),ValidationObject);
            // Only a null result counts as valid; an empty string returned by the delegate still
            // sets IsValid to false.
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
        /// Peers are the other IAutoErrorMessageBehavior instances in this Group. They are narrowed
        /// by ManagementGroup when it is set, otherwise by an equal delegate, which compares target
        /// and method.
        /// </summary>
        void SetSameBehaviors()
        {

            var instances
                 = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), Group)
                .OfType<IAutoErrorMessageBehavior>()
                .Where(item => item != this);

            if (string.IsNullOrEmpty(ManagementGroup))
                instances = instances.Where(item => item.AutoErrorMessageMethod == AutoErrorMessageMethod);
            else
                instances = instances.Where(item => item.ManagementGroup == ManagementGroup);

            foreach (var instance in instances)
            {
                // Each peer's own ManageAsynchronously flag decides whether its check is queued on
                // this dispatcher at DataBind priority or run immediately.
                if (instance.ManageAsynchronously == true)
                {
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
        /// An "itself" argument validates only this behavior, and only while a CheckBox is
        /// attached. Any other argument goes to the base handler, including a non-string one, which
        /// `as` turns into null.
        /// </summary>
        protected override void ValidationCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            string executeIndentify = e.Argument as string;
            if (executeIndentify == "itself")
            {
                if (this.AssociatedObject != default(System.Windows.Controls.CheckBox))
                    OwnValidate();
            }
            else
            {
                base.ValidationCommand_Executed(sender, e);
            }

        }
    }
}
