/*
 * Recursive tree node: each item carries a header, an optional text-control view model and its own
 * child items.
 */
using System.Collections.Generic;
using RenveBex.ViewModels.AbstractLayer;

namespace RenveBex.Model
{
    public class TreeViewItemPresenter
    {
        public string Header { get; set; }

        public TxTextControlViewModel TxTextControlViewModel { get; set; }

        public IEnumerable<TreeViewItemPresenter> ChildItems { get; set; }
    }
}
