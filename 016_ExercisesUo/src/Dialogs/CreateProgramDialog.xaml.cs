/*
 * Asks for a name for a new program. The connection string and client case it was opened with are
 * held in dependency properties, so bindings can reach them. Save sets DialogResult to true and
 * closes. Discard only closes, so DialogResult is never set to true on that path.
 */
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;
using Veldenia.Models;

namespace Exercises.Uo.Dialogs
{
	/// <summary>
	/// Interaction logic for CreateProgramDialog.xaml
	/// </summary>
	public partial class CreateProgramDialog
	{
		public static readonly DependencyProperty ProgramNameProperty =
            DependencyProperty.Register("ProgramName", typeof(string), typeof(CreateProgramDialog));

		public static readonly DependencyProperty ClientCaseProperty =
            DependencyProperty.Register("ClientCase", typeof(Client_Case), typeof(CreateProgramDialog));

        public static readonly DependencyProperty ConnectionStringProperty =
            DependencyProperty.Register("ConnectionString", typeof(string), typeof(CreateProgramDialog));

        /// <summary>
        /// This class never assigns ProgramName, so its value arrives only through bindings or
        /// outside callers.
        /// </summary>
        public string ProgramName
        {
            get => (string)GetValue(ProgramNameProperty);
            set => SetValue(ProgramNameProperty, value);
        }

        public Client_Case ClientCase
        {
	        get => (Client_Case) GetValue(ClientCaseProperty);
            set => SetValue(ClientCaseProperty, value);
        }

        public string ConnectionString
        {
            get => (string) GetValue(ConnectionStringProperty);
            set => SetValue(ConnectionStringProperty, value);
        }

        /// <summary>
        /// Both arguments are stored as given; neither is checked for null.
        /// </summary>
        public CreateProgramDialog(string connectionString, Client_Case clientCase)
        {
	        InitializeComponent();

	        ConnectionString = connectionString;
            ClientCase = clientCase;

            // Labels the discard command "Cancel" so its button reads that way.
            DiscardCommand.Name = "Cancel";

			// Asks for focus on the name box from the constructor, before the window is shown.
			NameEditBox.Focus();
        }

		protected override void OnSave(object commandParameter, DialogState currentState)
		{
			DialogResult = true;
			Close();
		}

		protected override void OnDiscard(object commandParameter)
		{
			Close();
		}
	}
}
