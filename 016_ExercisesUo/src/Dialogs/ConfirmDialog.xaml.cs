/*
 * Shows a confirmation whose message comes from a XAML string parsed into a FlowDocument, with the
 * caption and button texts supplied by the caller. The choice is reported through DialogResult:
 * true from the save command, false from the discard command.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Navigation;
using Client.Base.Dialogs.AbstractLayer;
using Exercises.Uo.Resources;

namespace Exercises.Uo.Dialogs
{
	/// <summary>
	/// Interaction logic for ConfirmDialog.xaml
	/// </summary>
	public partial class ConfirmDialog
    {
        public ConfirmDialog()
        {
	        InitializeComponent();
        }

		public ConfirmDialog(string documentXaml, string caption, string okText, string cancelText)
		{
			InitializeComponent();

			// The main window becomes the owner, so the dialog is tied to the application's main
			// window.
			Owner = Application.Current.MainWindow;
			Title = caption;

			SaveCommand.Name = okText;
            DiscardCommand.Name = cancelText;

            // Passing null or an empty cancel text hides the cancel button, leaving a
            // single-button message.
            if (string.IsNullOrEmpty(cancelText))
            {
                CancelButton.Visibility = Visibility.Collapsed;
            }

			// A parse error is caught and passed to CommonData.ErrorMessage, so the constructor
			// still completes.
			try
			{
				var doc = XamlReader.Parse(documentXaml) as FlowDocument;
				MsgRichTextBox.Document = doc;
			}
			catch (Exception exc)
			{
				CommonData.ErrorMessage(exc);
			}
		}

		private void ConfirmDialogOnLoaded(object sender, RoutedEventArgs e)
		{
			OkButton.Focus();
		}

		protected override void OnSave(object commandParameter, DialogState currentState)
		{
			DialogResult = true;
		}

		protected override void OnDiscard(object commandParameter)
		{
			DialogResult = false;
		}

		/// <summary>
		/// Hyperlinks in the message hand their URI to Process.Start.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.ToString());
		}
	}
}
