namespace UOTextEditor
{
    /// <summary>
    /// Delegate for the launcher's error event.
    /// Used to store a user friendly information about a file opening error.
    /// </summary>
    /// <param name="component">The component the error belongs to</param> 
    /// <param name="message">A user friendly error message</param> 
    public delegate void TextControlErrorHandler(string component, string message);
}
