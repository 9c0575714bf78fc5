/*
 * Attaches to a ComboBox and validates its Text, together with ValidationObject, through a
 * caller-supplied delegate, where a null result means valid and any other string becomes
 * ErrorMessage. Validate runs OwnValidate and then, if ManageSameBehaviors is set, re-runs
 * OwnValidate on peer behaviors that ValidationManager finds within the same Group. Peers get only
 * OwnValidate, so revalidation never cascades beyond one level.
 */
using System.Windows;

using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomElements.Validation.Management;

using System;
using System.Linq;
using System.Windows.Controls;

namespace CustomElements.Behaviors.Validation
{
    public class ComboBoxAutoErrorMessageBehavior : ComboBoxValidationBehavior, IAutoErrorMessageBehavior
    {
        public static readonly DependencyProperty ValidationObjectProperty = DependencyProperty.Register("ValidationObject", typeof(object), typeof(ComboBoxAutoErrorMessageBehavior));
        /// <summary>
        /// The object handed to the delegate as its second argument, alongside the ComboBox text.
        /// </summary>
        public object ValidationObject
        {
            get { return GetValue(ValidationObjectProperty); }
            set { SetValue(ValidationObjectProperty, value); }
        }

        public static readonly DependencyProperty AutoErrorMessageMethodProperty = DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(ComboBoxAutoErrorMessageBehavior));
        public Func<string, object, string> AutoErrorMessageMethod
        {
            get { return (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); }
            set { SetValue(AutoErrorMessageMethodProperty, value); }
        }

        public static readonly DependencyProperty ManageSameBehaviorsProperty = DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(ComboBoxAutoErrorMessageBehavior));
        public bool ManageSameBehaviors
        {
            get { return (bool)GetValue(ManageSameBehaviorsProperty); }
            set { SetValue(ManageSameBehaviorsProperty, value); }
        }

        public static readonly DependencyProperty ManageAsynchronouslyProperty = DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(ComboBoxAutoErrorMessageBehavior));
        /// <summary>
        /// SetSameBehaviors reads this flag on each peer, not on the caller, to choose between a
        /// queued call and an inline call.
        /// </summary>
        public bool ManageAsynchronously
        {
            get { return (bool)GetValue(ManageAsynchronouslyProperty); }
            set { SetValue(ManageAsynchronouslyProperty, value); }
        }


        public static readonly DependencyProperty ManagementGroupProperty = DependencyProperty.Register("ManagementGroup", typeof(string), typeof(ComboBoxAutoErrorMessageBehavior));
        /// <summary>
        /// Selects which peers are revalidated. When it is null or empty, peers are instead matched
        /// by an equal AutoErrorMessageMethod delegate.
        /// </summary>
        public string ManagementGroup
        {
            get { return (string)GetValue(ManagementGroupProperty); }
            set { SetValue(ManagementGroupProperty, value); }
        }

        public override void Validate()
        {
            // This behavior's own result is set before any peer runs.
            OwnValidate();

            if (ManageSameBehaviors == true)
                SetSameBehaviors();
        }
        public void OwnValidate()
        {
            // ComboBox.Text holds the displayed or typed text, so an editable box is checked by
            // what was entered, not by SelectedItem. A missing delegate yields a fixed failure
            // message, so an unconfigured behavior never reports valid.
            var errMsg = AutoErrorMessageMethod == default(Func<string, object, string>) ? "AutoErrorMessageMethod is not assigned" : AutoErrorMessageMethod(AssociatedObject.Text, ValidationObject);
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
        /// An "itself" argument validates only this behavior while a ComboBox is attached. Anything
        /// else, including a non-string argument, goes to the base handler.
        /// </summary>
        protected override void ValidationCommand_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            string executeIndentify = e.Argument as string;
            if (executeIndentify == "itself")
            {
                if (this.AssociatedObject != default(ComboBox))
                    OwnValidate();
            }
            else
            {
                base.ValidationCommand_Executed(sender, e);
            }
        }

        /// <summary>
        /// Peers are the other IAutoErrorMessageBehavior instances in this Group; the query is
        /// deferred until the foreach enumerates it.
        /// </summary>
        void SetSameBehaviors()
        {

            var instances
                 = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), Group)
                .OfType<IAutoErrorMessageBehavior>()
                .Where(item => item != this);

            // Delegate equality compares target and method, so behaviors bound to the same method
            // on the same object count as peers.
            if (string.IsNullOrEmpty(ManagementGroup))
                instances = instances.Where(item => item.AutoErrorMessageMethod == AutoErrorMessageMethod);
            else
                instances = instances.Where(item => item.ManagementGroup == ManagementGroup);

            foreach (var instance in instances)
            {
                if (instance.ManageAsynchronously == true)
                {
                    // The call is queued at DataBind priority on this behavior's dispatcher, so
                    // the peer validates after the current call returns.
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
    }
}
