/*
 * Confirms restoring or permanently deleting one deleted file, which is kept in DeletedFile. The
 * action chosen at construction sets the window title, the Message text and the Save caption,
 * while Discard always reads "Cancel". Save sets DialogResult to true and Discard to false, so a
 * caller using ShowDialog gets true only on confirmation.
 */
namespace UO_Recycle_Bin.Dialogs
{
    using AbstractLayer;
    using Models;

    /// <summary>
    /// Interaction logic for RestoreOrDeleteConfirmDialog.xaml
    /// </summary>
    public partial class RestoreOrDeleteConfirmDialog
    {
        public enum Action
        {
            restore,
            delete
        }

        public string Message { get; }

        public DeletedFileWrapperPresenter DeletedFile { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RestoreOrDeleteConfirmDialog" /> class
        /// </summary>
        public RestoreOrDeleteConfirmDialog(DeletedFileWrapperPresenter deletedFile, Action action)
        {
            InitializeComponent();

            DiscardCommand.Name = "Cancel";
            DeletedFile = deletedFile;

            // An action value other than the two named ones leaves Title and Message unset and
            // keeps Save's default caption.
            switch (action)
            {
                case Action.restore:
                    Title = "Restore file?";
                    Message = "Are you sure you want to restore this file?";
                    SaveCommand.Name = "Restore";
                    break;
                case Action.delete:
                    Title = "Delete file forever?";
                    Message = "Are you sure you want to permanently delete this file?";
                    SaveCommand.Name = "Delete forever";
                    break;
            }
        }

        #region Overrided of AbstractDialog

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            DialogResult = false;
        }
        #endregion
    }
}
