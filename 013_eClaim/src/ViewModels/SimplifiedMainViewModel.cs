/*
 * Acts as the main view model that hosts a single current child view model, and serves as the
 * manager for both hyperlink menus and tables of contents. Putting a new value in CurrentViewModel
 * disposes the old child, and disposing this model also disposes the child showing at that moment.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using eClaim.Resources;
using System.Windows;
using System.Windows.Threading;

namespace eClaim.ViewModels
{
    public class SimplifiedMainViewModel : AbstractMainViewModel, 
        IHyperlinkMenuViewModelManager, ITableOfContentViewModelManager
    {
        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;
        /// <summary>
        /// The change callback disposes the outgoing view model each time a new one is assigned.
        /// Setting null disposes the old value too, and an old value of null is skipped by the null
        /// check.
        /// </summary>
        public static readonly DependencyProperty CurrentViewModelProperty =
            DependencyProperty.Register(nameof(CurrentViewModel), typeof(AbstractViewModel),
                typeof(SimplifiedMainViewModel),
                new PropertyMetadata(new PropertyChangedCallback((d, e) =>
                {
                    ((AbstractViewModel)e.OldValue)?.Dispose();
                })));

        public SimplifiedMainViewModel(Window ownerWindow) : base(ownerWindow)
        {
            ModelTemplate = ResourceHelper.GetViewModelTemplate(
                "SpecialStart/SimplifiedMainView.xaml","SimplifiedMainViewTemplate");
        }

        /// <summary>
        /// The base cleanup runs first, and then the child still held in CurrentViewModel is
        /// disposed, since the change callback only ever disposes replaced values.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            CurrentViewModel?.Dispose();
        }

        public void RefreshDocumentCounter()
        {
        }

        public void RefreshLists()
        {
        }

        protected override void OnSelectedModuleChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public AbstractViewModel CurrentViewModel
        {
            get => (AbstractViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        /// <summary>
        /// The interface's Dispatcher is satisfied by the Dispatcher this model already has as a
        /// dependency object.
        /// </summary>
        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;
    }
}
