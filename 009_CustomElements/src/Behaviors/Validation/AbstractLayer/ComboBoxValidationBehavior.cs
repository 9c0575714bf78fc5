/*
 * Validation base for the library ComboBox. It attaches in OnAttached when the box is already
 * visible, and otherwise through the base visibility handler. While attached, it validates on
 * selection changes, on text changes inside an editable box and on focus loss. ValidateOutOfFocus
 * decides whether changes made without focus count. _isAttached lets AttachValidation and
 * DetachValidation take effect once each per cycle, since both OnAttached and IsVisibleChanged can
 * call them.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Resources;
using CustomElements.Validation.Management;
using CustomElements.Controls;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    public abstract class ComboBoxValidationBehavior : AbstractValidationBehavior<CustomElements.Controls.ComboBox>
	{
		#region - Wlasciwosci -

        protected ComboBoxValidationBehavior() { }

        protected TextChangedEventHandler TextChangedHandler;

        public static readonly DependencyProperty ValidateOutOfFocusProperty = DependencyProperty.Register(
            "ValidateOutOfFocus",
            typeof(bool),
            typeof(ComboBoxValidationBehavior));

        public bool ValidateOutOfFocus
        {
            get { return (bool)GetValue(ValidateOutOfFocusProperty); }
            set { SetValue(ValidateOutOfFocusProperty, value); }
        }

        /// <summary>
        /// The error style is loaded from ComboBox.xaml and later merged over the box's own style
        /// when it becomes invalid.
        /// </summary>
        protected override Style ElementErrorStyle { get; set; } = ResourceHelper.GetValidationStyle("ComboBox.xaml", "ComboBoxErrorStyle");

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
            // A second attach, from OnAttached and then a visibility change, would add every
            // handler twice, so it returns early.
            if (_isAttached) return;

            _isAttached = true;

            base.AttachValidation();

            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            // TextBox.TextChangedEvent is a routed event, so AddHandler catches it bubbling up
            // from the editable box's inner TextBox. The delegate is kept so RemoveHandler
            // receives the same instance.
            TextChangedHandler = new TextChangedEventHandler(AssociatedObject_TextChanged);
            AssociatedObject.AddHandler(TextBox.TextChangedEvent, TextChangedHandler);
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
				AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
                AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
                if (TextChangedHandler != null)
                {
                    AssociatedObject.RemoveHandler(TextBox.TextChangedEvent, TextChangedHandler);
                }
			}
		}
		#endregion

		#region - Slots -
		#region - Slot AssociatedObject SelectionChanged -
		private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // Selection changes count only when ValidateOutOfFocus is set or keyboard focus is
            // inside the box. With the default false, changes on an unfocused box are ignored.
            if (!ValidateOutOfFocus && !AssociatedObject.IsKeyboardFocusWithin) return;

			Validate();
		}
        #endregion

        #region - Slot AssociatedObject_TextChanged -
        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            UIElement fe = e.OriginalSource as UIElement;

            if (fe == null) return;

            // Uses the focus of the element that raised the text change, not the focus of the
            // ComboBox.
            if (!ValidateOutOfFocus && !fe.IsFocused) return;

            Validate();
        }
        #endregion

        #region - Slot KontrolkaModelu LostFocus -
        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            var field = sender as CustomElements.Controls.ComboBox;
            if (field == null) return;

            // LostFocus bubbles up from inner parts. An editable box validates only when its
            // TextBox loses focus, while a non-editable box validates on any focus loss.
            if (field.IsEditable)
            {
                if (e.OriginalSource is TextBox)
                {
                    Validate();
                }
            }
            else
            {
                Validate();
            }
        }
        #endregion
		#endregion
	}
}
