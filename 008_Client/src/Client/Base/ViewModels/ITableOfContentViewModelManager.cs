using System.Windows;
using System.Windows.Threading;

namespace Client.Base.ViewModels
{
    /// <summary>
    /// The host of a table of contents page (a shell window's view model or a wrapper page): it
    /// gives the page its window, its template folder and the refresh calls.
    /// </summary>
    public interface ITableOfContentViewModelManager
    {
        Window OwnerWindow { get; }
        string ViewTemplateAddress { get; }
        void RefreshLists();
        void RefreshDocumentCounter();
        Dispatcher Dispatcher { get; }
    }
}
