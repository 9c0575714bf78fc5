/*
 * Base of the view model behind one module's window, pairing the module it serves with a bindable
 * shell state.
 */
using System.Windows;
using Client.Base.Modules.AbstractLayer;

namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// Multi-window shell: the view model of one module's window.
    /// </summary>
    public abstract class AbstractModuleViewModel : AbstractViewModel
    {
        /// <summary>
        /// This registers its own State, separate from the one in AbstractMainViewModel, with the
        /// same idle default.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(MainViewModelState), typeof(AbstractModuleViewModel), new PropertyMetadata(MainViewModelState.idle));

        protected AbstractModuleViewModel(Window ownerWindow) : base(ownerWindow)
        {
        }

        /// <summary>
        /// This is a plain property with no change notice, so bindings see only the value present
        /// when they first read it.
        /// </summary>
        public AbstractModule Module { get; set; }

        public MainViewModelState State
        {
            get => (MainViewModelState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
    }
}
