/*
 * Root view model built as a DependencyObject, holding the DataTemplate the view currently shows
 * and the ViewModelState that command handlers move between values such as idle, busy, adding and
 * editing. As a DependencyObject, its properties belong to the thread that created it, so
 * background work in derived classes posts back through Dispatcher.
 */
using System.Windows;

namespace UO_Recycle_Bin.ViewModels.AbstractLayer
{
    public abstract class AbstractViewModel : DependencyObject
    {
        #region Constructor
        protected AbstractViewModel() { }
        #endregion

        #region Accessors
        public static readonly DependencyProperty CurrentTemplateProperty = DependencyProperty.Register(nameof(CurrentTemplate), typeof(DataTemplate), typeof(AbstractViewModel), new PropertyMetadata());
        public DataTemplate CurrentTemplate
        {
            get => (DataTemplate)GetValue(CurrentTemplateProperty);
            set => SetValue(CurrentTemplateProperty, value);
        }

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(ViewModelState), typeof(AbstractViewModel), new PropertyMetadata(ViewModelState.idle));
        public ViewModelState State
        {
            get => (ViewModelState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
        #endregion
    }
}
