/*
 * Lets the current user pick a default main-window tab and saves the choice as soon as it changes.
 * Refresh reads the stored value on a background task and applies it on the UI thread. Any later
 * change to DefaultModule fires the property callback, which saves only when the value differs
 * from the last loaded or saved one, tracked in OldDefaultModule.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Base.Resources;
using Client.Base.ViewModels.AbstractLayer;
using Veldenia.Models;

namespace Client.Base.ViewModels.Settings
{
    /// <summary>
    /// ViewModel for settings View, where user can select default module(main window tab).
    /// </summary>
    public class DefaultModuleViewModel : TableOfContentsViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        public static readonly DependencyProperty DefModuleProperty = 
            DependencyProperty.Register("DefaultModule", typeof(string), typeof(DefaultModuleViewModel), 
                new PropertyMetadata((d, e) => 
                {
                    if (!(d is DefaultModuleViewModel viewModel))
                    {
                        return;
                    }

                    // A save happens only when the value differs from OldDefaultModule. This is
                    // why loading the stored value does not write it straight back.
                    if (e.NewValue as string != viewModel.OldDefaultModule)
                    {
                        viewModel.SaveSettings();
                    }
                }));
        
        /// <summary>
        /// Last value known to be in the database. It is set on load and after each save.
        /// </summary>
        private string OldDefaultModule { get; set; }
        
        /// <summary>
        /// Default module(MainWindow tab) property.
        /// </summary>
        public string DefaultModule
        {
            get => (string)GetValue(DefModuleProperty);
            set => SetValue(DefModuleProperty, value);
        }
        
        /// <summary>
        /// DefaultModuleViewModel constructor.
        /// </summary>
        /// <param name="ownerWindow">Window owner.</param>
        public DefaultModuleViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager):
            base(ownerWindow, tableOfContentViewModelViewManager)
        {
            /* resource url,template name */
            TemplatesResourceDictionary = "Settings/DefaultModuleView.xaml";
            // These two values are used by OnRefresh to build ModelTemplate.
            ViewTemplate = "DefaultModuleViewTemplate";
            
            Refresh();
        }

        /// <summary>
        /// Get template address (see TableOfContentsViewModel for more info)
        /// </summary>
        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;

        /// <summary>
        /// Has no body, so calling it has no effect.
        /// </summary>
        public void RefreshDocumentCounter()
        {
        }

        public void RefreshLists()
        {
            Refresh();
        }
        
        protected override void OnDiscard(object commandParameter)
        {
            // Returns to idle without saving anything itself, then asks the owning manager, if
            // any, to reload its lists.
            State = ViewModelState.idle;
            TableOfContentViewModelManager?.RefreshLists();
        }

        protected override async Task<Exception> OnRefresh(object search = null)
        {
            Exception exception = null;
            var task = new Task(() =>
            {
                try
                {
                    // Only the database query runs off the UI thread. The dependency properties
                    // must be set through the Dispatcher.
                    var user = DbContext.Users.FirstOrDefault(item => item.UserName == CommonData.User.UserName);
                    Dispatcher.BeginInvoke(new Action<User>(currUser =>
                    {
                        // OldDefaultModule must be set before DefaultModule. The callback then
                        // sees equal values and skips SaveSettings. If no user matches, both
                        // become null.
                        OldDefaultModule = currUser?.EdtDefaultModule;
                        
                        DefaultModule = OldDefaultModule;
                        
                        ModelTemplate = ResourceHelper.GetViewModelTemplate(ResourceHelper.ViewTemplateAddress,
                            TemplatesResourceDictionary, ViewTemplate);
                    }), user);
                }
                catch(Exception ex)
                {
                    // A query failure is returned to the caller, not thrown.
                    exception = ex;
                }
            });

            task.Start();
            await task;
            
            return exception;
        }

        private void SaveSettings()
        {
            var currUser = DbContext.Users.FirstOrDefault(item => item.UserName == CommonData.User.UserName);
            // With no matching user, nothing is saved and OldDefaultModule stays unchanged.
            if (currUser == null)
            {
                return;
            }

            currUser.EdtDefaultModule = DefaultModule;
            DbContext.SaveChanges(ModificationListener);

            // Once this updates, setting the same value again does not save a second time.
            OldDefaultModule = DefaultModule;
        }

        /// <summary>
        /// Explicit interface member that exposes the DispatcherObject's own Dispatcher.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
    }
}
