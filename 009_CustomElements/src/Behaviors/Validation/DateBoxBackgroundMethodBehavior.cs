/*
 * Validates a date box's text through predicates supplied by the caller. Validate runs
 * BackgroundMethod on the text. A ModelCommand bound to ValidationMethodCommand can also push a
 * predicate in its Executed event argument, which is then run on the text at once. Handler
 * subscription follows the bound command through property changes, attach and detach.
 */
namespace CustomElements.Behaviors.Validation
{
    using CustomElements.Commands;
    using CustomElements.Behaviors.Validation.AbstractLayer;
    using System;
    using System.ComponentModel;
    using System.Windows;

    public class DateBoxBackgroundMethodBehavior : DateBoxValidationBehavior
    {
        public static readonly DependencyProperty BackgroundMethodProperty =
            DependencyProperty.Register("BackgroundMethod", typeof(Func<string, bool>), typeof(DateBoxBackgroundMethodBehavior));
        public Func<string, bool> BackgroundMethod { get => (Func<string, bool>)GetValue(BackgroundMethodProperty); set => SetValue(BackgroundMethodProperty, value); }

        public static readonly DependencyProperty ValidationMethodCommandProperty =
            DependencyProperty.Register("ValidationMethodCommand", typeof(ModelCommand), typeof(DateBoxBackgroundMethodBehavior), new PropertyMetadata(
                (d, e) =>
                {
                    // Moves the Executed handler from the old command to the new one, so only the
                    // command that is currently bound can drive validation.
                    if (!(d is DateBoxBackgroundMethodBehavior behavior)) return;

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
            // Any argument that is not a Func<string, bool> is ignored and leaves IsValid
            // unchanged.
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
                // Removing the handler before adding it prevents a second subscription when the
                // property callback has already subscribed it.
                ValidationMethodCommand.Executed -= ValidationMethodCommand_Executed;
                ValidationMethodCommand.Executed += ValidationMethodCommand_Executed;
            }
        }

        protected override void OnDetaching()
        {
            if (ValidationMethodCommand != null)
            {
                ValidationMethodCommand.Executed -= ValidationMethodCommand_Executed;
            }

            base.OnDetaching();
        }

        public override void Validate()
        {
            // A missing BackgroundMethod makes the text invalid instead of skipping the check.
            IsValid = this.BackgroundMethod != null && this.BackgroundMethod.Invoke(this.AssociatedObject.Text);
        }
    }
}
