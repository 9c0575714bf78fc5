/*
 * Hosts one document in a window whose view model comes from the window's XAML resources and is
 * initialized with the document, optional control properties and the window itself. On closing, a
 * dirty document prompts a save question that can keep the window open. Once closed, the window
 * runs the caller's callback and closes the document. If the domain recipient is an EntryLauncher
 * with an event domain, the window also sends a CloseTextControlEvent carrying the document's
 * properties.
 */
using RenveBex.ViewModels;
using CrossDomainCommunication;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using TextEditorPlus;

namespace RenveBex
{
    /// <summary>
    /// Interaction logic for PelterelTextControlWindow.xaml
    /// </summary>
    public partial class PelterelTextControlWindow : Window
    {
        public Action ClosingAction { get; set; }
        public MainViewModel MainViewModel { get; }

        public PelterelTextControlWindow(TxDocument document, Dictionary<string, string> controlDataProperties = null)
        {
            InitializeComponent();
            // The resource exists only after InitializeComponent has loaded the XAML, so this line
            // must follow it.
            MainViewModel = (MainViewModel)(Resources["MainViewModel"]);
            MainViewModel.Initialize(document, controlDataProperties, this);

            var binding = new Binding() { Source = MainViewModel, Path = new PropertyPath("Title") };
            BindingOperations.SetBinding(this, Window.TitleProperty, binding);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            //necessary to determine if document contains changes which will be overwritten
            //and when application exits the last control needs to be asked
            if (MainViewModel != null && MainViewModel.SelectedTxTextControlViewModel.IsDocumentDirty)
            {
                MessageBoxResult result = MessageBox.Show("Save changes?", Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        MainViewModel.SelectedTxTextControlViewModel.SaveChanges(true);

                        // Choosing Yes saves but still cancels this close, so the window stays
                        // open; No reaches base.OnClosing and closes without saving.
                        e.Cancel = true;
                        return;
                    case MessageBoxResult.Cancel:
                        //cancel closing the window
                        e.Cancel = true;
                        return;
                }
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (ClosingAction != null)
            {
                // The callback runs before the document is closed, while MainViewModel.Document is
                // still open.
                ClosingAction();
            }

            //close resources in the document
            MainViewModel?.Document?.Close();

            var domainRecepient = DomainProxy.DomainRecipient as EntryLauncher;
            if (domainRecepient != null && domainRecepient.EventDomain != null && MainViewModel != null)
            {
                // The properties are read from the document after Close has been called on it.
                var dictionary = EntryLauncher.DocumentPropertiesToPropertiesDictionary(MainViewModel.Document, MainViewModel.ControlDataProperties);
                domainRecepient.SendValueToDomain(domainRecepient.EventDomain, "CloseTextControlEvent", dictionary, 0u);
            }
        }       
    }    
}
