namespace RenveBex.ViewModels
{
    using System.Collections.Generic;
    using System.Windows;
    using TextEditorPlus;

    /// <summary>
    /// Contract for editor windows: they expose the document, its control data properties, and the
    /// owning window for dialogs.
    /// </summary>
    public interface IViewModelManager
    {
        // <summary>
        // Gets or sets the Title.
        // </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets the Document.
        /// </summary>
        TxDocument Document { get; }

        /// <summary>
        /// Gets the ControlDataProperties.
        /// </summary>
        Dictionary<string, string> ControlDataProperties { get; }

        /// <summary>
        /// Gets the OwnerWindow.
        /// </summary>
        Window OwnerWindow { get; }
    }
}
