/*
 * Base for validation behaviors. It holds IsValid, ErrorMessage and Group, registers with
 * ValidationManager while its element is visible, and swaps the element's style when IsValid
 * changes. The swap is between the element's own style and that style merged with
 * ElementErrorStyle. Validation runs through the abstract Validate, which the bound
 * ValidationCommand's Executed event triggers. Visibility changes call AttachValidation and
 * DetachValidation, and Unloaded detaches the behavior entirely. The element's own style is
 * tracked through a binding on AssignedElementStyle, so it can be restored after an error.
 */
using System.Windows;
using System.ComponentModel;
using CustomElements.Commands;
using CustomElements.Resources;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using CustomElements.Validation.Management;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    public abstract class AbstractValidationBehavior<T> : Behavior<T>, IValidationBehavior
        where T : FrameworkElement
    {
        #region - Wlasciwosci -

        private System.Windows.Style _elementStyle;

        protected abstract Style ElementErrorStyle { get; set; }

		#region - Polecenie Walidacji -

        /// <summary>
        /// Moves the Executed subscription from the old command to the new one, so only the current
        /// command triggers Validate.
        /// </summary>
        public static readonly DependencyProperty ValidationCommandProperty = DependencyProperty.Register(
            "ValidationCommand",
			typeof(ModelCommand),
			typeof(AbstractValidationBehavior<T>),
			new PropertyMetadata(
				(d, e) =>
				{
					var behavior = d as AbstractValidationBehavior<T>;
					if (behavior == null) return;

					var oldModelCommand = e.OldValue as ModelCommand;
					var newModelCommand = e.NewValue as ModelCommand;

					if (oldModelCommand != null)
					{
						oldModelCommand.Executed -= behavior.ValidationCommand_Executed;
					}

					if (newModelCommand != null)
					{
						newModelCommand.Executed += behavior.ValidationCommand_Executed;
					}
				}));

		public ModelCommand ValidationCommand
		{
			get { return (ModelCommand)GetValue(ValidationCommandProperty); }
			set { SetValue(ValidationCommandProperty, value); }
		}

        protected virtual void ValidationCommand_Executed(object sender, DoWorkEventArgs e)
		{
			if (AssociatedObject != null)
			{
				Validate();
			}
		}
		#endregion

		#region - Grupa Walidacji -

        public string Group { get; set; }

		#endregion

		#region - IsValid -

        /// <summary>
        /// Defaults to true, and every change re-styles the element. When
        /// ValidationManager.CheckElement returns true, the saved style is restored, or the local
        /// Style is cleared if none was saved. Otherwise the saved style merged with
        /// ElementErrorStyle is applied. Listeners are then told through RaiseValidationChanged.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(
            "IsValid",
			typeof(bool),
			typeof(AbstractValidationBehavior<T>),
			new PropertyMetadata(
				true, (d, e) =>
				{
					var behavior = d as AbstractValidationBehavior<T>;
					if (behavior == null) return;

					if (ValidationManager.CheckElement(behavior.AssociatedObject))
					{
						if (behavior._elementStyle == null)
						{
							behavior.AssociatedObject.ClearValue(FrameworkElement.StyleProperty);
						}
						else
						{
							behavior.AssociatedObject.Style = behavior._elementStyle;
						}
					}
					else
					{
						behavior.AssociatedObject.Style = ResourceHelper.MergeStyles(behavior._elementStyle, behavior.ElementErrorStyle);
					}

					ValidationManager.RaiseValidationChanged(behavior);
				}));

		public bool IsValid
		{
			get { return (bool)GetValue(IsValidProperty); }
			set
			{
				SetValue(IsValidProperty, value);
			}
		}

		#endregion

		#region - ErrorMessage -

		public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
		 "ErrorMessage",
			typeof(string),
			typeof(AbstractValidationBehavior<T>),null);

		public string ErrorMessage
		{
			get { return (string)GetValue(ErrorMessageProperty); }
			set
			{
				SetValue(ErrorMessageProperty, value);
			}
		}

		#endregion


		#region - AssignedElementStyle -

		/// <summary>
		/// Bound to the element's Style in AttachValidation. The new style is saved only when
		/// CheckElement returns true, so a style set while it returns false, such as the merged
		/// error style, does not replace the saved one.
		/// </summary>
		public static readonly DependencyProperty AssignedElementStyleProperty = DependencyProperty.Register(
			"AssignedElementStyle",
	        typeof(Style),
	        typeof(AbstractValidationBehavior<T>),
	        new PropertyMetadata(
		        (d, e) =>
		        {
			        var behavior = d as AbstractValidationBehavior<T>;

			        if (behavior == null) return;


			        if (ValidationManager.CheckElement(behavior.AssociatedObject))
			        {
				        behavior._elementStyle = e.NewValue as Style;
			        }
		        }));

		#endregion
		#endregion

		#region - Abstrakcyjne Metody -
		public abstract void Validate();
		#endregion

		#region - Slot KontrolkiModelu Zmiana IsVisible -
		private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				AttachValidation();
			}
			else
			{
				DetachValidation();
			}
		}
		#endregion

		#region - Metoda: OnAttached -
		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
			// The change callback may already have subscribed if ValidationCommand was set before
			// attaching, so removing first leaves a single subscription.
			if (ValidationCommand != null)
			{
				ValidationCommand.Executed -= ValidationCommand_Executed;
				ValidationCommand.Executed += ValidationCommand_Executed;
			}
			// Detach runs OnDetaching, which removes the handlers and unregisters from
			// ValidationManager.
			AssociatedObject.Unloaded += (sender, e) => {Detach();};
		}
		#endregion

		#region - Metoda: OnDetaching -
		protected override void OnDetaching()
		{
			if (AssociatedObject != null)
			{
				AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
			}

			if (ValidationCommand != null)
			{
				ValidationCommand.Executed -= ValidationCommand_Executed;
			}

			DetachValidation();

			base.OnDetaching();
		}
		#endregion

		#region - Wirtualne -

		#region - Metoda: AttachValidation -

        /// <summary>
        /// Registers with ValidationManager, binds AssignedElementStyle to the element's Style and
        /// listens for GotFocus. When Group is empty, it climbs the tree to the first
        /// IValidationGroupContainer with a non-empty ValidationGroup and adopts that group. The
        /// first step uses only the logical or templated parent, and later steps also fall back to
        /// the visual parent. If no such container is found, Group stays empty.
        /// </summary>
        protected virtual void AttachValidation()
		{
			ValidationManager.RegisterValidationBehavior(this, AssociatedObject);

			Binding b = new Binding
			{
				Path = new PropertyPath("Style"),
				Source = AssociatedObject
			};

			BindingOperations.SetBinding(this, AssignedElementStyleProperty, b);

			AssociatedObject.GotFocus += AssociatedObject_GotFocus;

			if (string.IsNullOrEmpty(Group))
			{
				FrameworkElement fe = (this.AssociatedObject.Parent ?? this.AssociatedObject.TemplatedParent) as FrameworkElement;

				while (fe != null && !(fe is IValidationGroupContainer && !string.IsNullOrEmpty(((IValidationGroupContainer)fe).ValidationGroup)))
				{
					fe = (fe.Parent ?? fe.TemplatedParent ?? (System.Windows.Media.VisualTreeHelper.GetParent(fe))) as FrameworkElement; 
				}

				if (fe is IValidationGroupContainer)
				{
					this.Group = (fe as IValidationGroupContainer).ValidationGroup;
				}
			}
		}

		#endregion

		#region - Metoda: DetachValidation -
        protected virtual void DetachValidation()
		{
			if(AssociatedObject != null)
			{
				AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
			}

			// Clearing IsValid returns it to its default of true. That runs the change callback,
			// which restores the element's style if it was invalid.
			ClearValue(IsValidProperty);

			ValidationManager.UnregisterValidationBehavior(this);
		}
		#endregion

		#region - Slot AssociatedObject GotFocus -
		private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focusing an invalid element re-raises the change so listeners see this behavior
			// again, while a valid element raises nothing.
			if (!IsValid)
			{
				ValidationManager.RaiseValidationChanged(this);
			}
		}
		#endregion

		#endregion
	}
}
