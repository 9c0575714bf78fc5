/*
 * Builds the module's command set from the flags in CommonData. Creation adds a create command and
 * builds a goto command, search and preview adds an all-programs command, and settings
 * configuration adds a settings system command. Refresh then runs once.
 */
using System.Windows.Media.Imaging;
using Client.Base.Models.AbstractLayer;
using CustomElements.Commands;
using Exercises.Uo.Resources;

namespace Exercises.Uo.Models
{
	public class ExerciseCommandsModel : AbstractServiceModel
	{
        public enum SystemOperations
        {
	        Settings,
	        Profile
		}

        public ModelCommand RefreshCommand { get; } = new ModelCommand();

		/// <summary>
		/// AddCommand and GotoPhCommand stay null when CommonData.CreateProgramsEnabled is false,
		/// so users of them must check for null.
		/// </summary>
		public IconModelCommand AddCommand { get; }
        public IconModelCommand GotoPhCommand { get; }

        public static string AppName { get; }

		static ExerciseCommandsModel()
		{
            AppName = "Exercises";
		}

		public ExerciseCommandsModel()
		{
            // The handler must be attached before the Execute call at the end of the constructor,
            // or that first refresh would do nothing.
            RefreshCommand.Executed += (sender, e) => Refresh();

            if (CommonData.CreateProgramsEnabled)
            {
                AddCommand = new IconModelCommand() { Name = "Create program", Icon = new BitmapImage(new System.Uri(@"/Client.Base;component/Resources/Images/Blue/plus-circle-blue.png", System.UriKind.Relative)) };
                CreateCommands.Add(AddCommand);

                GotoPhCommand = new IconModelCommand() { Name = "Goto Physiotec" };
            }

            if (CommonData.SearchAndPreviewProgramsEnabled)
            {
                Commands.Add(new LabeledModelCommand() { Name = "All programs", Label = "All programs" });
            }


            if (CommonData.ConfigureSettingsEnabled)
            {
                // Label carries the SystemOperations value that identifies this command.
                SystemCommands.Add(new IconModelCommand() { Name = "Settings", Label = SystemOperations.Settings, Icon = new BitmapImage(new System.Uri(@"/Exercises;component/Resources/Images/White/setting.png", System.UriKind.Relative)) });
            }

            RefreshCommand.Execute(null);
		}
	}
}
