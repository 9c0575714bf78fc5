using System;

namespace CustomTxTextControl.TxControl.FileHandling
{
    /// <summary>The document's file changed: opened, saved under a name, or emptied (no file).</summary>
    public class DocumentFileChangedEventArgs : EventArgs
    {
        public DocumentFileChangedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public bool IsEmpty => string.IsNullOrEmpty(FileName);
    }
}
