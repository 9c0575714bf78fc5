namespace UOTextEditor
{
    /// <summary>
    /// Delegate for the "close document" event. 
    /// Used to store information from a close action of a TextControl document.
    /// </summary>
    /// <param name="controlData">The document close control data</param>
    public delegate void CloseTextControlHandler(TextControlData controlData);
}
