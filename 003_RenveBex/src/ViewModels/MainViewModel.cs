/*
 * Top-level view model that also serves as the IViewModelManager shared with its child view model.
 * Initialize stores the document, the control settings dictionary and the owner window, then
 * creates the text control view model, which reads these through the manager interface. The child
 * writes the document title back into Title once the document is opened.
 */
using System.Collections.Generic;
using System.Windows;
using RenveBex.Resources;
using RenveBex.ViewModels.AbstractLayer;
using TextEditorPlus;

namespace RenveBex.ViewModels
{
    public class MainViewModel : AbstractViewModel, IViewModelManager
    {
        #region Properties

        public static readonly DependencyProperty SelectedTxTextControlViewModelProperty = DependencyProperty.Register(
            "SelectedTxTextControlViewModel", typeof(TxTextControlViewModel), typeof(MainViewModel),
            new PropertyMetadata(OnSelectedTxTextControlViewModelChanged));

        public TxTextControlViewModel SelectedTxTextControlViewModel
        {
            get { return (TxTextControlViewModel) GetValue(SelectedTxTextControlViewModelProperty); }
            set { SetValue(SelectedTxTextControlViewModelProperty, value); }
        }


        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(MainViewModel), new PropertyMetadata(default(string)));

        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }


        public TxDocument Document { get; private set; }

        public Dictionary<string, string> ControlDataProperties { get; private set; }

        public Window OwnerWindow { get; private set; }

        #endregion

        public MainViewModel()
        {
            // Chooses the main view's template at construction, before Initialize runs.
            CurrentTemplate = RenveBex.Resources.ResourceHelper.GetModelTemplate("MainView.xaml", "MainViewTemplate");
        }


        /// <summary>
        /// The three values are assigned before the child is built because its constructor reads
        /// ControlDataProperties to choose edit or view mode.
        /// </summary>
        public void Initialize(TxDocument document, Dictionary<string, string> controlDataProperties, Window ownerWindow)
        {
            Document = document;
            ControlDataProperties = controlDataProperties;
            OwnerWindow = ownerWindow;

            SelectedTxTextControlViewModel = new PelterelTextControlViewModel(this);
        }


        private static void OnSelectedTxTextControlViewModelChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
