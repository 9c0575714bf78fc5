namespace UOTextEditor
{
    /// <summary>
    /// Delegate for the "save document" event. 
    /// Used to store information from a save action of a TextControl document.
    /// </summary>
    /// <param name="controlData">The document save control data</param>
    public delegate void SaveTextControlHandler(TextControlData controlData);
}
