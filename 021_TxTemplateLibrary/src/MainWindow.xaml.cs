using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Extensions;
using CustomElements.Validation.Management;
using System.Windows;
using System.Windows.Input;

namespace TxTemplateLibrary
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IValidationGroupContainer
    {
        #region DependencyProperties

        /// <summary>Initializes the <see cref="ViewModel" /> dependency property.</summary>
        /// <remarks>The only calling object is the App, so don't get too fancy.</remarks>
        public static readonly DependencyProperty ViewModelProperty
            = DependencyProperty.Register(nameof(ViewModel)
              , typeof(AbstractViewModel), typeof(MainWindow));

        #endregion

        /// <inheritdoc />
        public string ValidationGroup => nameof(MainWindow) + "ValidationGroup";

        /// <summary>Initializes a new instance of the <see cref="MainWindow" /> class.</summary>
        public MainWindow()
        {
            this.HideIconTrue();
            InitializeComponent();
        }

        #region Support routines

        /// <summary>Throws up the Hourglass cursor.</summary>
        public static void WaitBegin()
        {
            // Show the hour glass cursor during load
            Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Wait; });
        }

        /// <summary>Finished processing, restore the mouse cursor.</summary>
        public static void WaitEnd()
        {
            // Both cursor helpers use Dispatcher.Invoke, so background threads can call them.
            // OverrideCursor applies to the whole app until it is set back to null here.
            Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
        }

        #endregion

        #region General support routines

        /// <summary>Gets or sets the view model.</summary>
        /// <value>The view model.</value>
        public AbstractViewModel ViewModel
        {
            // The view model is stored as a dependency property so XAML bindings can reach it. App
            // assigns it once, right after the window is constructed.
            get => (AbstractViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        #endregion
    }
}
