namespace Client.Base.ViewModels
{
    /// <summary>
    /// The host of a table of contents page (a shell window's view model, a hyperlink menu or a
    /// wrapper page): it gives the page its window, its template folder and the refresh calls.
    /// Any such host can also host a hyperlink menu, hence the shared members.
    /// </summary>
    public interface ITableOfContentViewModelManager : IHyperlinkMenuViewModelManager
    {
    }
}
