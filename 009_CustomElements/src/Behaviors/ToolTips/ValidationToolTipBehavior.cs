/*
 * Keeps an element's tooltip in step with the IValidationBehavior behaviors attached to that
 * element. A MultiBinding over each behavior's IsValid hands the values to SetToolTip through
 * RunMethodConverter, and the result is stored in this behavior's IsValid. The binding is made in
 * OnAttached, cleared on Unloaded and rebuilt on Loaded when the property is no longer bound.
 */
using CustomElements.Converters;
using CustomElements.Validation.Management;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace CustomElements.Behaviors.ToolTips
{
	public class ValidationToolTipBehavior : Behavior<FrameworkElement>
	{
		private System.Collections.Generic.IEnumerable<IValidationBehavior> validationBehaviors;

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Unloaded += (sender, e) =>
			{
				BindingOperations.ClearBinding(this, IsValidProperty);
			};

			AssociatedObject.Loaded += (sender, e) =>
			{
				if (!BindingOperations.IsDataBound(this, IsValidProperty)) AttachToValidationBehaviors();
			};

			this.validationBehaviors = Interaction.GetBehaviors(this.AssociatedObject).OfType<IValidationBehavior>();

			AttachToValidationBehaviors();
		}

		private void AttachToValidationBehaviors()
		{
			if (!this.validationBehaviors.Any()) return;

			MultiBinding mb = new MultiBinding()
			{
				Converter = new RunMethodConverter() { Method = SetToolTip }
			};

			foreach (var item in validationBehaviors)
			{
				mb.Bindings.Add(new Binding("IsValid") { Source = item });
			}

			BindingOperations.SetBinding(this, IsValidProperty, mb);
		}


		/// <summary>
		/// Treats the element as valid only when every bool value is true, and OfType skips values
		/// that are not bools. When invalid, the tooltip becomes the ErrorMessage of the first
		/// behavior whose IsValid is false, or null if none is found. The combined flag is returned
		/// as the bound value.
		/// </summary>
		private object SetToolTip(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool IsValid = values.OfType<bool>().All(item => item);

			if (IsValid)
			{
				this.AssociatedObject.ToolTip = null;
			}
			else
			{
                this.AssociatedObject.ToolTip = validationBehaviors.FirstOrDefault(item => !item.IsValid)?.ErrorMessage;
			}

			return IsValid;
		}


		public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register
		(
			"IsValid",
			typeof(bool),
			typeof(ValidationToolTipBehavior),
			null
		);
	}
}
