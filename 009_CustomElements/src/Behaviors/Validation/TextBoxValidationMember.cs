/*
 * Joins an EditBox to a shared AbstractValidationSet instead of validating it alone. The member
 * registers with the set once both a control and a set are present, whichever arrives last. It
 * then binds its ErrorMessage to the set's ErrorMessage, so it shows the set's message. Validate
 * delegates to the set, and unloading the control detaches the behavior, which unregisters it.
 */
using CustomElements.Behaviors.Validation.AbstractLayer;
using CustomElements.Controls;
using CustomElements.Validation.Management;
using System.Windows;
using System.Windows.Data;

namespace CustomElements.Behaviors.Validation
{
    public class TextBoxValidationMember : AbstractLayer.EditBoxValidationBehavior, IValidationMember
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(TextBoxValidationMember), null);

        public static readonly DependencyProperty ValidationSetProperty =
            DependencyProperty.Register(nameof(ValidationSet),
                typeof(AbstractLayer.AbstractValidationSet), typeof(TextBoxValidationMember), new PropertyMetadata(
                    (d, e) =>
                    {
                        if (d is TextBoxValidationMember m)
                        {
                            (e.OldValue as AbstractValidationSet)?.UnregisterValidationMember(m);

                            m.RegisterValidation();
                        }
                    }));

        public string Name
        {
            get => (string) GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public AbstractValidationSet ValidationSet
        {
            get => (AbstractValidationSet) GetValue(ValidationSetProperty);
            set => SetValue(ValidationSetProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The Unloaded handler detaches the behavior, so a control removed from the tree drops
            // out of its set through OnDetaching.
            this.AssociatedObject.Unloaded += ((sender, e) => this.Detach());

            this.RegisterValidation();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.ValidationSet?.UnregisterValidationMember(this);
        }

        private void RegisterValidation()
        {
            if (this.AssociatedObject == null || this.ValidationSet == null)
            {
                return;
            }

            this.ValidationSet.RegisterValidationMember(this, this.AssociatedObject);

            // The binding targets the ErrorMessage dependency property declared on
            // AbstractValidationBehavior<EditBox> and reads ErrorMessage from the set as its
            // source.
            BindingOperations.SetBinding(this,
                AbstractValidationBehavior<EditBox>.ErrorMessageProperty,
                new Binding(nameof(this.ErrorMessage))
                {
                    Source = this.ValidationSet
                });
        }

        public override void Validate()
        {
            this.ValidationSet?.Validate();
        }
    }
}
