/*
 * Asks the user to confirm permanently deleting a given number of files, with Save captioned
 * "Delete forever" and Discard "Cancel". Save sets DialogResult to true and Discard sets it to
 * false, which closes a window opened with ShowDialog and hands that choice back to the caller.
 */
namespace UO_Recycle_Bin.Dialogs
{
    using AbstractLayer;

    /// <summary>
    /// Interaction logic for EmptyConfirmDialog.xaml
    /// </summary>
    public partial class EmptyConfirmDialog
    {

        public string Message { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EmptyConfirmDialog" /> class
        /// </summary>
        public EmptyConfirmDialog(int deletedFileCount)
        {
            InitializeComponent();

            SaveCommand.Name = "Delete forever";
            DiscardCommand.Name = "Cancel";

            Message = $"Are you sure you want to permanently delete {deletedFileCount} files?";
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
