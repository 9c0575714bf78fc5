/*
 * Attaches to an ItemsControl and validates it through a caller-supplied delegate that always
 * receives an empty string as text, so the decision must come from ValidationObject. A null result
 * means valid, and any other string becomes ErrorMessage. Validate runs OwnValidate and then, if
 * ManageSameBehaviors is set, re-runs OwnValidate on matching peer behaviors within the same
 * Group. Peers receive only OwnValidate, so the fan-out stops after one level.
 */
using System.Windows;

using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomElements.Validation.Management;

using System;
using System.Linq;
using System.Windows.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class ItemsControlAutoErrorMessageBehavior : ItemsControlValidationBehavior, IAutoErrorMessageBehavior
    {
        /// <summary>
        /// This is the only meaningful input to the delegate here, for example a bound collection
        /// to check for a required item.
        /// </summary>
        public static readonly DependencyProperty ValidationObjectProperty = DependencyProperty.Register("ValidationObject", typeof(object), typeof(ItemsControlAutoErrorMessageBehavior));
        public object ValidationObject
        {
            get { return GetValue(ValidationObjectProperty); }
            set { SetValue(ValidationObjectProperty, value); }
        }

        public static readonly DependencyProperty AutoErrorMessageMethodProperty = DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(ItemsControlAutoErrorMessageBehavior));
        public Func<string, object, string> AutoErrorMessageMethod
        {
            get { return (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); }
            set { SetValue(AutoErrorMessageMethodProperty, value); }
        }

        public static readonly DependencyProperty ManageSameBehaviorsProperty = DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(ItemsControlAutoErrorMessageBehavior));
        /// <summary>
        /// Only Validate reads this flag; peers revalidated through OwnValidate do not fan out
        /// further.
        /// </summary>
        public bool ManageSameBehaviors
        {
            get { return (bool)GetValue(ManageSameBehaviorsProperty); }
            set { SetValue(ManageSameBehaviorsProperty, value); }
        }

        public static readonly DependencyProperty ManageAsynchronouslyProperty = DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(ItemsControlAutoErrorMessageBehavior));
        public bool ManageAsynchronously
        {
            get { return (bool)GetValue(ManageAsynchronouslyProperty); }
            set { SetValue(ManageAsynchronouslyProperty, value); }
        }

        /// <summary>
        /// Selects which peers are revalidated. When it is null or empty, peers with an equal
        /// AutoErrorMessageMethod delegate are chosen instead.
        /// </summary>
        public static readonly DependencyProperty ManagementGroupProperty = DependencyProperty.Register("ManagementGroup", typeof(string), typeof(ItemsControlAutoErrorMessageBehavior));
        public string ManagementGroup
        {
            get { return (string)GetValue(ManagementGroupProperty); }
            set { SetValue(ManagementGroupProperty, value); }
        }

        public override void Validate()
        {
            OwnValidate();

            if (ManageSameBehaviors == true)
                SetSameBehaviors();
        }
        public void OwnValidate()
        {
            // The text argument is always empty. A missing delegate yields a fixed failure
            // message, so an unconfigured behavior never reports valid.
            var errMsg = AutoErrorMessageMethod == default(Func<string, object, string>) ? "AutoErrorMessageMethod is not assigned" : AutoErrorMessageMethod(string.Empty, ValidationObject);
            // Only null counts as valid; an empty string returned by the delegate still sets
            // IsValid to false.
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
        /// Peers are the other IAutoErrorMessageBehavior instances registered in this Group; the
        /// query is deferred until the foreach runs.
        /// </summary>
        void SetSameBehaviors()
        {

            var instances
                 = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), Group)
                .OfType<IAutoErrorMessageBehavior>()
                .Where(item => item != this);

            // Delegate equality compares target and method, so two behaviors bound to the same
            // method on the same object match.
            if (string.IsNullOrEmpty(ManagementGroup))
                instances = instances.Where(item => item.AutoErrorMessageMethod == AutoErrorMessageMethod);
            else
                instances = instances.Where(item => item.ManagementGroup == ManagementGroup);

            foreach (var instance in instances)
            {
                // The peer's own flag, not this one's, decides whether its check is queued at
                // DataBind priority on this dispatcher or run inline.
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
        /// An "itself" argument validates only this behavior while an ItemsControl is attached.
        /// Other arguments, including non-string ones that `as` turns into null, go to the base
        /// handler.
        /// </summary>
        protected override void ValidationCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            string executeIndentify = e.Argument as string;
            if (executeIndentify == "itself")
            {
                if (this.AssociatedObject != default(ItemsControl))
                    OwnValidate();
            }
            else
            {
                base.ValidationCommand_Executed(sender, e);
            }

        }
    }
}
