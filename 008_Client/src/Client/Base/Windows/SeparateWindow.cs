using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Validation.Management;

namespace Client.Base.Windows
{
    /// <summary>
    /// A window of its own for one view model: it shows the view model's template, has its own
    /// validation group, and disposes the view model when it closes. Setting ViewModel swaps the
    /// page shown in the same window.
    /// </summary>
    public class SeparateWindow : Window, IValidationGroupContainer, IFollowing
    {
        private static int _instanceNumber;

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof(ViewModel), typeof(AbstractViewModel), typeof(SeparateWindow),
            new PropertyMetadata((d, e) => (e.OldValue as AbstractViewModel)?.Dispose()));

        public SeparateWindow()
        {
            _instanceNumber++;
            ValidationGroup = $@"{nameof(SeparateWindow)} [{_instanceNumber:000}]";
            var presenter = new ContentPresenter();
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(ViewModel)) { Source = this });
            presenter.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(ViewModel) + "." + nameof(AbstractViewModel.ModelTemplate)) { Source = this });
            Content = presenter;
            Closed += (s, e) => ViewModel = null;
        }

        public string ValidationGroup { get; }

        public Window PreviousWindow { get; set; }

        /// <summary>
        /// The module whose window opened this one (taken over from the owner window).
        /// </summary>
        public Modules.AbstractLayer.AbstractModule OwnerModule { get; set; }

        public AbstractViewModel ViewModel
        {
            get => (AbstractViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    }
}
