/*
 * Shows on an element's tooltip the ErrorMessage values of the IAutoErrorMessageBehavior behaviors
 * attached to that element, combined through FirstNotEmptyConverter. AttachToValidationBehaviors
 * multi-binds each such behavior's ErrorMessage into this behavior's ErrorMessage property, and
 * that property's change callback writes the tooltip. The binding is built in OnAttached, cleared
 * on Unloaded and rebuilt on Loaded when none is present.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using CustomElements.Behaviors.Validation;
using CustomElements.Converters;

namespace CustomElements.Behaviors.ToolTips
{
	public class ValidationErrorMessageToolTipBehavior : Behavior<FrameworkElement>
	{
		private System.Collections.Generic.IEnumerable<IAutoErrorMessageBehavior> validationBehaviors;

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Unloaded += (sender, e) =>
			{
				BindingOperations.ClearBinding(this, ErrorMessageProperty);
			};

			AssociatedObject.Loaded += (sender, e) =>
			{
				if (BindingOperations.GetMultiBinding(this, ErrorMessageProperty) == null)
					AttachToValidationBehaviors();
			};

			// OfType is deferred, so the query reads the element's behavior collection anew each
			// time it is enumerated, including later in Loaded.
			this.validationBehaviors = Interaction.GetBehaviors(this.AssociatedObject).OfType<IAutoErrorMessageBehavior>();

			AttachToValidationBehaviors();
		}

		private void AttachToValidationBehaviors()
		{
			// With no matching behaviors, no binding is made and the tooltip is left untouched.
			if (!this.validationBehaviors.Any()) return;

			MultiBinding mb = new MultiBinding()
			{
					Converter = new FirstNotEmptyConverter()    
			};

			foreach (var item in validationBehaviors)
			{
				mb.Bindings.Add(new Binding("ErrorMessage") { Source = item });
			}

			BindingOperations.SetBinding(this, ErrorMessageProperty, mb);
		}
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register
        (
            "ErrorMessage",
            typeof(string),
            typeof(ValidationErrorMessageToolTipBehavior), new PropertyMetadata((d, e) =>
			{
				var behavior = d as ValidationErrorMessageToolTipBehavior;

                if (behavior?.AssociatedObject == null) return;

                var errorMessage = e.NewValue as string;

                // A null or empty message clears the tooltip instead of showing an empty one.
                behavior.AssociatedObject.ToolTip = string.IsNullOrEmpty(errorMessage) ? null : errorMessage;
            })
        );
	}
}
