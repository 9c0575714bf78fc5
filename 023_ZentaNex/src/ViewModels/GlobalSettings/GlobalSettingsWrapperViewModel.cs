/*
 * View model for the global settings page. It loads its template from the GlobalSettings folder,
 * holds the settings page it shows in the CurrentViewModel dependency property and disposes that
 * page with itself. The refresh members required by the manager interface do nothing here.
 */
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using System.Data.Entity;
using System.Windows;
using ZentaNex.Resources;


namespace ZentaNex.ViewModels.GlobalSettings
{
    public class GlobalSettingsWrapperViewModel : AbstractViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// A dependency property, so ModuleViewModel can bind through CurrentViewModel.State and
        /// follow the hosted page's state.
        /// </summary>
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(
          "CurrentViewModel", typeof(TableOfContentsViewModel), typeof(GlobalSettingsWrapperViewModel));
        

        public TableOfContentsViewModel CurrentViewModel
        {
            get => (TableOfContentsViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        /// <summary>
        /// Keeps the manager passed to the constructor for callers; nothing in this class calls it.
        /// </summary>
        public ITableOfContentViewModelManager ViewModelManager { get; }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        public GlobalSettingsWrapperViewModel(Window ownerWindow, ITableOfContentViewModelManager viewModelManager) : base(ownerWindow)
        {
            ViewModelManager = viewModelManager;
            ModelTemplate = ResourceHelper.GetViewModelTemplate("GlobalSettings/GlobalSettingsWrapperView.xaml", "GlobalSettingsWrapperViewTemplate");
        }
        public void RefreshDocumentCounter()
        {
            //ignore
        }

        public void RefreshLists()
        {
            //ignore
        }

        public override void Dispose()
        {
            base.Dispose();
            // Runs after the base disposal; a null page is skipped.
            CurrentViewModel?.Dispose();
        }


        System.Windows.Threading.Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
    }
}
