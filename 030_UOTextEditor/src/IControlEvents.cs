using System;
using System.Runtime.InteropServices;

namespace UOTextEditor
{
    /// <summary>
    /// An interface representing the launcher's events.
    /// </summary>
    [ComVisible(true)]
    [Guid("AD4B8710-21F3-4705-A761-6187F7A6AE8C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IControlEvents
    {
        /// <summary>
        /// An event that is invoked after a user closes a TextControl document.
        /// </summary>
        [DispId(1)]
        void CloseTextControlEvent(TextControlData controlData);

        /// <summary>
        /// An event that is invoked after a user saves a TextControl document.
        /// </summary>
        [DispId(2)]
        void SaveTextControlEvent(TextControlData controlData);

        /// <summary>
        /// An event that is invoked when errors happen after a user tries to open a TextControl document.
        /// </summary>
        [DispId(3)]
        void TextControlErrorEvent(string component, string message);
    }
}
