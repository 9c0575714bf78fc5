/*
 * Validates an edit box's text through predicates supplied by the caller. Validate runs
 * BackgroundMethod on the text. A ModelCommand bound to ValidationMethodCommand can also push its
 * own predicate in the Executed argument, which is run on the text at once. Handler subscription
 * follows the bound command through property changes, attach and detach.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Commands;
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using System;
    using System.ComponentModel;
    using System.Windows;

    public class EditBoxBackgroundMethodBehavior : EditBoxValidationBehavior
    {
        public static readonly DependencyProperty BackgroundMethodProperty =
            DependencyProperty.Register("BackgroundMethod", typeof(Func<string, bool>), typeof(EditBoxBackgroundMethodBehavior));
        public Func<string, bool> BackgroundMethod { get => (Func<string, bool>)GetValue(BackgroundMethodProperty); set => SetValue(BackgroundMethodProperty, value); }

        public static readonly DependencyProperty ValidationMethodCommandProperty =
            DependencyProperty.Register("ValidationMethodCommand", typeof(ModelCommand), typeof(EditBoxBackgroundMethodBehavior), new PropertyMetadata(
                (d, e) =>
                {
                    // Moves the Executed handler from the previous command to the new one, so only
                    // the bound command triggers validation.
                    EditBoxBackgroundMethodBehavior behavior = d as EditBoxBackgroundMethodBehavior;
                    if (e.OldValue is ModelCommand oldValue)
                    {
                        oldValue.Executed -= behavior.ValidationMethodCommand_Executed;
                    }

                    if (e.NewValue is ModelCommand newValue)
                    {
                        newValue.Executed += behavior.ValidationMethodCommand_Executed;
                    }
                }));
        public ModelCommand ValidationMethodCommand { get => (ModelCommand)GetValue(ValidationMethodCommandProperty); set => SetValue(ValidationMethodCommandProperty, value); }

        private void ValidationMethodCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Any argument that is not a Func<string, bool> leaves IsValid unchanged.
            if (e.Argument is Func<string, bool> validationCommandArgument)
            {
                this.IsValid = validationCommandArgument.Invoke(this.AssociatedObject.Text);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (ValidationMethodCommand != null)
            {
                // Unsubscribing first prevents a second subscription when the property callback
                // already added the handler before attaching.
                ValidationMethodCommand.Executed -= ValidationMethodCommand_Executed;
                ValidationMethodCommand.Executed += ValidationMethodCommand_Executed;
            }
        }

        protected override void OnDetaching()
        {
            if (ValidationMethodCommand != null)
            {
                // Once detached, the command can no longer set IsValid on this behavior.
                ValidationMethodCommand.Executed -= ValidationMethodCommand_Executed;
            }

            base.OnDetaching();
        }

        public override void Validate()
        {
            // With no BackgroundMethod assigned the text is accepted, so this check is optional.
            IsValid = BackgroundMethod == null || BackgroundMethod.Invoke(this.AssociatedObject.Text);
        }
    }
}
