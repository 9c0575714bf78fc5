/*
 * Validation base for EditBox. It attaches when the box is visible at OnAttached, or later through
 * the visibility handler, and validates on text changes and on focus loss. _isAttached guards
 * attach and detach so handlers are not added or removed twice. ValidateOutOfFocus lets text
 * changes validate even when the inner TextBox lacks focus.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Controls;
using CustomElements.Resources;
using CustomElements.Validation.Management;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    public abstract class EditBoxValidationBehavior : AbstractValidationBehavior<EditBox>
	{
		#region - Wlasciwosci -

        public static readonly DependencyProperty ValidateOutOfFocusProperty = DependencyProperty.Register(
            "ValidateOutOfFocus", 
            typeof(bool), 
            typeof(EditBoxValidationBehavior));

        public bool ValidateOutOfFocus
        {
            get { return (bool)GetValue(ValidateOutOfFocusProperty); }
            set { SetValue(ValidateOutOfFocusProperty, value); }
        }

        /// <summary>
        /// The error style is loaded from EditBox.xaml and later merged over the box's own style
        /// when it becomes invalid.
        /// </summary>
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("EditBox.xaml", "EditBoxErrorStyle");

		#endregion

		#region - Wlasciwosci -
        private bool _isAttached;
		#endregion

		#region - Metoda: OnAttached -
        protected override void OnAttached()
        {
            base.OnAttached();

            // IsVisible jest false podczas uruchomienia aplikacji.
            if (AssociatedObject.IsVisible)
            {
                AttachValidation();
            }
        }
		#endregion

        #region - Metoda: AttachValidation -
        protected override void AttachValidation()
		{
            if (_isAttached) return;

            _isAttached = true;

            base.AttachValidation();

            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
		}
		#endregion

		#region - Metoda: DetachValidation -
        protected override void DetachValidation()
		{
            if (!_isAttached) return;

            _isAttached = false;


            base.DetachValidation();

            if (AssociatedObject != null)
			{
                AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
				AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
			}
		}
		#endregion

		#region - Slots -
		#region - Slot KontrolkiModelu TextChanged -
		private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Only changes raised by a TextBox count, and the focus test uses that TextBox.
			TextBox fe = e.OriginalSource as TextBox;

			if (fe == null) return;

            if (!ValidateOutOfFocus  && !fe.IsFocused) return;

			Validate();
		}
		#endregion

		#region - Slot KontrolkiModelu LostFocus -
        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
		{
            // On focus loss, only a currently valid box is revalidated, except
            // EditBoxMailAddressBehavior, which revalidates in either state. Otherwise an invalid
            // box waits for the next text change or command.
            if (this.IsValid || this is EditBoxMailAddressBehavior)
			{
				Validate();
			}
		}
		#endregion
		#endregion
	}
}
