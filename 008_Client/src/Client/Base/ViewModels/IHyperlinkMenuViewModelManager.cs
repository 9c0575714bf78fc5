/*
 * Declares what a hyperlink menu manager exposes: owner window, view template address, dispatcher,
 * and calls that refresh lists and the document counter.
 */
using Client.Base.ViewModels.AbstractLayer;
using System.Windows;
using System.Windows.Threading;

namespace Client.Base.ViewModels
{
    public interface IHyperlinkMenuViewModelManager
    {
        Window OwnerWindow { get; }
        void RefreshLists();
        void RefreshDocumentCounter();
        string ViewTemplateAddress { get; }
		Dispatcher Dispatcher { get; }
	}
}
