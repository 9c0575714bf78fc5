/*
 * Validates an edit box by asking a function supplied by the caller for an error message, where a
 * null message means valid. Validate checks this box through OwnValidate. When ManageSameBehaviors
 * is set, it also reruns OwnValidate on related IAutoErrorMessageBehavior instances in the same
 * Group, so those fields refresh together. A validation command whose argument is "itself"
 * rechecks only this box, and any other argument goes to the base handling.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Commands;
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using CustomElements.Validation.Management;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    public class EditBoxAutoErrorMessageBehavior : EditBoxValidationBehavior, IAutoErrorMessageBehavior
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
            // A missing function yields a fixed message, so an unconfigured behavior always
            // reports invalid.
            string errorMessage = this.AutoErrorMessageMethod == null ? "AutoErrorMessageMethod is not assigned" : this.AutoErrorMessageMethod(this.AssociatedObject.Text, this.ValidationObject);
            // Only null counts as success. An empty string returned by the function still makes
            // the box invalid, with an empty message.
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

        /// <summary>
        /// Metodo por el cual se filtra las validaciones que otro Behavior en ejecucion solicita.
        /// </summary>
        /// <param name="sender">Elemento que realiza la invocacion del metodo.</param>
        /// <param name="e">Argumentos de definicion de la invocacion del metodo.</param>
        protected override void ValidationCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // OwnValidate is called instead of Validate, so this request never spreads to related
            // behaviors.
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

        private void SetSameBehaviors()
        {
            // Peers are looked up by interface within the same Group, with this instance excluded,
            // and are filtered further below.
            IEnumerable<IAutoErrorMessageBehavior> behaviors = ValidationManager.GetBehaviorsByInterface(typeof(IAutoErrorMessageBehavior), this.Group).OfType<IAutoErrorMessageBehavior>().Where(item => item != this);
            // Without a ManagementGroup, peers are those that share the same
            // AutoErrorMessageMethod delegate, compared by delegate equality (same target and
            // method). With a ManagementGroup, peers are matched by group name only.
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
                // The peer's own ManageAsynchronously flag decides whether its check is queued on
                // the Dispatcher at DataBind priority or run inline now.
                if (instance.ManageAsynchronously)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => instance.OwnValidate()));
                }
                else
                {
                    // Peers run OwnValidate, not Validate, so their own ManageSameBehaviors
                    // setting cannot start a further round.
                    instance.OwnValidate();
                }
            }
        }

        public object ValidationObject { get => GetValue(ValidationObjectProperty); set => SetValue(ValidationObjectProperty, value); }
        public static readonly DependencyProperty ValidationObjectProperty =
            DependencyProperty.Register("ValidationObject", typeof(object), typeof(EditBoxAutoErrorMessageBehavior));

        /// <summary>
        /// Receives the box text and ValidationObject, and returns the error message or null when
        /// the value is acceptable.
        /// </summary>
        public Func<string, object, string> AutoErrorMessageMethod { get => (Func<string, object, string>)GetValue(AutoErrorMessageMethodProperty); set => SetValue(AutoErrorMessageMethodProperty, value); }
        public static readonly DependencyProperty AutoErrorMessageMethodProperty =
            DependencyProperty.Register("AutoErrorMessageMethod", typeof(Func<string, object, string>), typeof(EditBoxAutoErrorMessageBehavior));

        public bool ManageSameBehaviors { get => (bool)GetValue(ManageSameBehaviorsProperty); set => SetValue(ManageSameBehaviorsProperty, value); }
        public static readonly DependencyProperty ManageSameBehaviorsProperty =
            DependencyProperty.Register("ManageSameBehaviors", typeof(bool), typeof(EditBoxAutoErrorMessageBehavior));

        public bool ManageAsynchronously { get => (bool)GetValue(ManageAsynchronouslyProperty); set => SetValue(ManageAsynchronouslyProperty, value); }
        public static readonly DependencyProperty ManageAsynchronouslyProperty =
            DependencyProperty.Register("ManageAsynchronously", typeof(bool), typeof(EditBoxAutoErrorMessageBehavior));

        public string ManagementGroup { get => (string)GetValue(ManagementGroupProperty); set => SetValue(ManagementGroupProperty, value); }
        public static readonly DependencyProperty ManagementGroupProperty =
            DependencyProperty.Register("ManagementGroup", typeof(string), typeof(EditBoxAutoErrorMessageBehavior));
    }
}
