using System;
using System.Windows;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.Windows;

namespace Client.Base.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Makes a SeparateWindow owned by the owner's window and puts into it the view model that
        /// the factory builds for it. A null view model (e.g. a cancelled choice) gives null and
        /// no window. The caller shows the window.
        /// </summary>
        public static SeparateWindow CreateSeparateWindow(this Window ownerWindow, Func<SeparateWindow, AbstractViewModel> createViewModel)
        {
            var window = new SeparateWindow
            {
                PreviousWindow = ownerWindow,
                Icon = ownerWindow?.Icon,
                OwnerModule = (ownerWindow as SeparateWindow)?.OwnerModule ?? (ownerWindow as IModuleViewModelContainer)?.ModuleViewModel?.Module
            };
            var viewModel = createViewModel(window);
            if (viewModel == null)
            {
                window.Close();
                return null;
            }
            window.ViewModel = viewModel;
            return window;
        }
    }
}
