namespace UO_Recycle_Bin.Models
{
    using System.Windows.Media.Imaging;
    using Client.Base.Models.AbstractLayer;
    using CustomElements.Commands;

    /// <summary>
    /// The model of user command within the recycle bin like select the settings
    /// </summary>
    public class RecycleBinCommandsModel : AbstractServiceModel
    {
        /// <summary>
        /// Each enum value serves as the Label of a command, so commands are identified by the
        /// value rather than by their display name.
        /// </summary>
        public enum RecycleBinStatus
        {
            DeletedFiles
        }

        public enum SettingsType
        {
            Users
        }

        public enum SystemOparations
        {
            Settings
        }

        public static string AppName { get; protected set; }

        /// <summary>
        /// The command to refresh data displayed at the current settings section
        /// </summary>
        public ModelCommand RefreshCommand { get; } = new ModelCommand();

        /// <summary>
        /// The name shown to the user; the pack URIs use the assembly name, UO Recycle Bin.
        /// </summary>
        static RecycleBinCommandsModel()
        {
            AppName = "VELDENIA Recycle Bin";
        }

        public RecycleBinCommandsModel()
        {
            Commands.Add(new LabeledModelCommand
            {
                Name = "Deleted files",
                Label = RecycleBinStatus.DeletedFiles
            });

            SystemCommands.Add(new IconModelCommand
            {
                Name = "Settings",
                Label = SystemOparations.Settings,
                Icon = new BitmapImage(new System.Uri("/UO Recycle Bin;component/Resources/Images/setting-white.png", System.UriKind.Relative))
            });
        }
    }
}
