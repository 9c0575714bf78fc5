/*
 * Base of a single-window shell view model that keeps the selected module and the shell state as
 * dependency properties views can bind to. Assigning a different SelectedModule runs the changed
 * callback, which hands the change to the virtual OnSelectedModuleChanged.
 */
using System.Windows;
using Client.Base.Modules.AbstractLayer;

namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// Single-window shell: one selected module at a time.
    /// </summary>
    public abstract class AbstractMainViewModel : AbstractViewModel
    {
        /// <summary>
        /// The `as` cast gives null for any other owner type, so the hook is then simply skipped.
        /// WPF calls the callback only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty SelectedModuleProperty = DependencyProperty.Register(nameof(SelectedModule), typeof(AbstractModule), typeof(AbstractMainViewModel),
            new PropertyMetadata((d, e) => (d as AbstractMainViewModel)?.OnSelectedModuleChanged(e)));

        /// <summary>
        /// A new shell starts idle.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(MainViewModelState), typeof(AbstractMainViewModel), new PropertyMetadata(MainViewModelState.idle));

        protected AbstractMainViewModel(Window ownerWindow) : base(ownerWindow)
        {
        }

        public AbstractModule SelectedModule
        {
            get => (AbstractModule)GetValue(SelectedModuleProperty);
            set => SetValue(SelectedModuleProperty, value);
        }

        public MainViewModelState State
        {
            get => (MainViewModelState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// e.OldValue and e.NewValue hold the previous and new modules; the base does nothing.
        /// </summary>
        protected virtual void OnSelectedModuleChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
