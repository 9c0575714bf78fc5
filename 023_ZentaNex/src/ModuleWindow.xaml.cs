using Client.Base.Dialogs;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Validation.Management;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZentaNex
{
    /// <summary>
    /// Interaction logic for ModuleWindow.xaml
    /// </summary>
    public partial class ModuleWindow : Window, IModuleViewModelContainer, IValidationGroupContainer
    {
        #region Static Fields
        /// <summary>
        /// Counts every instance created in this process and never goes down, so each window gets a
        /// distinct number even after earlier windows have closed.
        /// </summary>
        private static Int32 _instanceNumber = 0;
        #endregion

        #region Ctors 

        public ModuleWindow()
        {
            _instanceNumber++;

            // The validation group name is unique per window, for example "ModuleWindow [003]" for
            // the third window, so validation in one window stays apart from another's.
            ValidationGroup = $"{this.GetType().Name} [{_instanceNumber.ToString("000")}]";

            InitializeComponent();

            Closed += new EventHandler(OnClosed);
            // Unsaved changes are only discarded when the user agrees; a closed window releases its module.
            Closing += (sender, e) => e.Cancel = !(ViewModel?.IsProceedFurtherProcess() ?? true);
            Closed += (sender, e) => ViewModel?.Dispose();
        }

        /// <summary>
        /// Closed fires after the window has left Application.Windows, so an empty query means this
        /// was the last module window.
        /// </summary>
        private static void OnClosed(object sender, EventArgs e)
        {
            // If no windows exists, close the expiry as well
            if (!System.Windows.Application.Current.Windows.OfType<ModuleWindow>().Any())
                ExpiryDialog.CloseExpiry();
        }
        #endregion

        #region Static methods 
        /// <summary>
        /// A tool function to begin waiting state, should be used instead of <see cref="System.Windows.Input.Mouse">Mouse</see> <c>OverrideCursor</c> modification or <see cref="System.Windows.Input.Cursor">Cursor</see> property modification.
        /// </summary>
        public static void WaitBegin()
        {
            // Invoke marshals onto the UI thread, so this may be called from worker threads; it
            // blocks the caller until the cursor is set.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait);
        }

        /// <summary>
        /// A tool function to end waiting state, should be used instead of <see cref="System.Windows.Input.Mouse">Mouse</see> <c>OverrideCursor</c> modification or <see cref="System.Windows.Input.Cursor">Cursor</see> property modification.
        /// </summary>
        public static void WaitEnd()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            System.Windows.Input.Mouse.OverrideCursor = null);
        }
        #endregion

        #region Validation Group
        public String ValidationGroup { get; }
        #endregion

        #region ModuleViewModel
        public AbstractModuleViewModel ModuleViewModel => ViewModel;
        #endregion

        #region ViewModel 
        public ZentaNex.ViewModels.ModuleViewModel ViewModel
        {
            get { return (ZentaNex.ViewModels.ModuleViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ViewModel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ZentaNex.ViewModels.ModuleViewModel), typeof(ModuleWindow), new PropertyMetadata((d, e) =>
            {
                if (!(d is ModuleWindow window)) return;

                ZentaNex.ViewModels.ModuleViewModel newValue = e.NewValue as ZentaNex.ViewModels.ModuleViewModel;
                // The icon is read back through the ViewModel property and not from newValue; with
                // a null view model or module the cast of null leaves the icon cleared.
                window.Icon = (ImageSource)window.ViewModel?.Module?.WindowIcon;
            }));

        #endregion
    }
}
