/*
 * A content control that holds a view model as a dependency property and names a validation group,
 * which it exposes through IValidationGroupContainer.
 */
using CustomElements.Validation.Management;
using System.Windows.Controls;
using System.Windows;

namespace CustomElements.Controls
{
    public class DataPresenter : ContentControl, IValidationGroupContainer
    {
        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target and
        /// raises no change notification.
        /// </summary>
        public string ValidationGroup { get; set; }

        public DependencyObject ViewModel
        {
            get => (DependencyObject)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(DependencyObject), typeof(DataPresenter));
    }
}
