namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// State of a shell view model, following its current page: idle, busy, or changing (a page
    /// adds or edits and holds unsaved data).
    /// </summary>
    public enum MainViewModelState { idle, busy, changing }
}
