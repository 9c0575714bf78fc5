using System.Windows;
using Client.Base.ViewModels.AbstractLayer;

namespace Client.Base.ViewModels
{
    /// <summary>
    /// The page host of a module: a menu of hyperlinks and the page that is shown.
    /// </summary>
    public class HyperlinkMenuViewModel : AbstractViewModel
    {
        public static readonly DependencyProperty CurrentViewModelProperty = DependencyProperty.Register(nameof(CurrentViewModel), typeof(AbstractViewModel), typeof(HyperlinkMenuViewModel),
            new PropertyMetadata((d, e) => (e.OldValue as AbstractViewModel)?.Dispose()));

        public HyperlinkMenuViewModel(Window ownerWindow) : base(ownerWindow)
        {
        }

        public AbstractViewModel CurrentViewModel
        {
            get => (AbstractViewModel)GetValue(CurrentViewModelProperty);
            set => SetValue(CurrentViewModelProperty, value);
        }

        public override void Dispose()
        {
            base.Dispose();
            CurrentViewModel?.Dispose();
        }
    }
}
