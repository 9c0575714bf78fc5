/*
 * Validates a NumericUpDown by passing the text of its NumericTextBox, with ValidationObject, to a
 * function supplied by the caller that returns an error message or null. Validate checks this
 * control. When ManageSameBehaviors is set, it also reruns OwnValidate on other
 * IAutoErrorMessageBehavior instances in the same Group, chosen by ManagementGroup or by a shared
 * function. A validation command with the argument "itself" rechecks only this control.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using CustomElements.Validation.Management;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    public class NumericUpDownAutoErrorMessageBehavior : NumericUpDownValidationBehavior, IAutoErrorMessageBehavior
    {
        public override void Validate()
        {
            OwnValidate();
            if (ManageSameBehaviors)
            {
                SetSameBehaviors();
            }
        }

        public void OwnValidate()
        {
            // An unassigned function produces a fixed message, so the control reports invalid
            // until a function is set.
            string errorMessage = this.AutoErrorMessageMethod == null ? "AutoErrorMessageMethod is not assigned" : this.AutoErrorMessageMethod(this.AssociatedObject.NumericTextBox.Text, this.ValidationObject);
            // Null is the only success value. Any string, even an empty one, marks the control
            // invalid and becomes its ErrorMessage.
            if (errorMessage == null)
            {
                this.ErrorMessage = string.Empty;
                this.IsValid = true;
            }
            else
            {
                this.ErrorMessage = errorMessage;
                this.IsValid = false;
            }
        }

        private void SetSameBehaviors()
        {
            // The lookup goes by interface within the Group, so peers may be behaviors on other
            // control types. This instance is excluded.
            IEnumerable<IAutoErrorMessageBehavior> behaviors = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), this.Group).OfType<IAutoErrorMessageBehavior>().Where(item => item != this);
            // An empty ManagementGroup matches peers by delegate equality on
            // AutoErrorMessageMethod. Otherwise only the group name is compared.
            if (string.IsNullOrEmpty(this.ManagementGroup))
            {
                behaviors = behaviors.Where(item => item.AutoErrorMessageMethod == this.AutoErrorMessageMethod);
            }
            else
            {
                behaviors = behaviors.Where(item => item.ManagementGroup == this.ManagementGroup);
            }

            foreach (IAutoErrorMessageBehavior instance in behaviors)
            {
                if (instance.ManageAsynchronously)
                {
                    // The queued call runs later at DataBind priority. The loop variable is
                    // captured per iteration, so each lambda checks its own peer.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => instance.OwnValidate()));
                }
                else
                {
                    // Peers run only OwnValidate, so their own ManageSameBehaviors setting never
                    // starts a further cascade.
                    instance.OwnValidate();
                }
            }
        }

        protected override void ValidationCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // "itself" requests skip peers and are ignored while no control is attached. Other
            // arguments go to the base handler.
            if (e.Argument as string == "itself")
            {
                if (this.AssociatedObject != null)
                {
                    this.OwnValidate();
                }
            }
            else
            {
                base.ValidationCommand_Executed(sender, e);
            }
        }

        public object ValidationObject { get => GetValue(ValidationObjectProperty); set => SetValue(ValidationObjectProperty, value); }
        public static readonly DependencyProperty ValidationObjectProperty =
            DependencyProperty.Register("ValidationObject", typeof(object), typeof(NumericUpDownAutoErrorMessageBehavior));

        /// <summary>
        /// Takes the text and ValidationObject, and returns null when the value is valid.
        /// </summary>
        public Func<string, object, string> AutoErrorMessageMethod { get => (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); set => SetValue(AutoErrorMessageMethodProperty, value); }
        public static readonly DependencyProperty AutoErrorMessageMethodProperty =
            DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(NumericUpDownAutoErrorMessageBehavior));

        public bool ManageSameBehaviors { get => (bool)GetValue(ManageSameBehaviorsProperty); set => SetValue(ManageSameBehaviorsProperty, value); }
        public static readonly DependencyProperty ManageSameBehaviorsProperty =
            DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(NumericUpDownAutoErrorMessageBehavior));

        public bool ManageAsynchronously { get => (bool)GetValue(ManageAsynchronouslyProperty); set => SetValue(ManageAsynchronouslyProperty, value); }
        public static readonly DependencyProperty ManageAsynchronouslyProperty =
            DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(NumericUpDownAutoErrorMessageBehavior));

        public string ManagementGroup { get => (string)GetValue(ManagementGroupProperty); set => SetValue(ManagementGroupProperty, value); }
        public static readonly DependencyProperty ManagementGroupProperty =
            DependencyProperty.Register("ManagementGroup", typeof(string), typeof(NumericUpDownAutoErrorMessageBehavior));

    }
}
