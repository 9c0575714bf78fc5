using System.Windows;
using System.Windows.Threading;
using Client.Base.ViewModels.AbstractLayer;

namespace Client.Base.ViewModels
{
    /// <summary>
    /// The page host of a module: a menu of hyperlinks and the page that is shown. It is the
    /// pages' manager and hands their calls on to the window that hosts the menu.
    /// </summary>
    public class HyperlinkMenuViewModel : AbstractViewModel, ITableOfContentViewModelManager
    {
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(nameof(CurrentViewModel), typeof(TableOfContentsViewModel), typeof(HyperlinkMenuViewModel),
            new PropertyMetadata((d, e) => (e.OldValue as AbstractViewModel)?.Dispose()));

        public HyperlinkMenuViewModel(Window ownerWindow, IHyperlinkMenuViewModelManager hyperlinkMenuViewModelManager) : base(ownerWindow)
        {
            HyperlinkMenuViewModelManager = hyperlinkMenuViewModelManager;
        }

        public IHyperlinkMenuViewModelManager HyperlinkMenuViewModelManager { get; }

        public TableOfContentsViewModel CurrentViewModel
        {
            get => (TableOfContentsViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public string ViewTemplateAddress => HyperlinkMenuViewModelManager?.ViewTemplateAddress;

        public virtual void RefreshLists() => HyperlinkMenuViewModelManager?.RefreshLists();

        public virtual void RefreshDocumentCounter() => HyperlinkMenuViewModelManager?.RefreshDocumentCounter();

        Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;

        public override void Dispose()
        {
            base.Dispose();
            CurrentViewModel?.Dispose();
        }
    }
}
