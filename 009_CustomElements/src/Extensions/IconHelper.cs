/*
 * Hides a WPF window's title-bar icon. If the window is already initialized, its Icon is swapped
 * at once for a 1x1 transparent bitmap. A SourceInitialized handler then clears the small and big
 * icons with WM_SETICON, adds the dialog-modal-frame extended style and makes Windows redraw the
 * frame.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace CustomElements.Extensions
{
    public static class IconHelper
    {
        private const int GWL_EXSTYLE = -20;

        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;

        #region WinApi

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        #endregion

        public static void HideIconTrue(this Window window)
        {
            if (window.IsInitialized)
            {
                // new byte[4] is one Bgra32 pixel with alpha 0, so the icon is invisible; the
                // stride 4 is 1 pixel times 4 bytes.
                var icon = BitmapSource.Create(1, 1, 96d, 96d, System.Windows.Media.PixelFormats.Bgra32, null, new byte[4], 4);
                window.Icon = icon;
            }

            // The Win32 calls need the window handle, which exists only once the HWND is created,
            // so they run from SourceInitialized.
            window.SourceInitialized += (e, p) =>
                {
                    var hwnd = new WindowInteropHelper(window).Handle;

                    // wParam 0 selects the small icon and 1 the big one; a zero lParam removes
                    // each.
                    SendMessage(hwnd, WM_SETICON, new IntPtr(0), IntPtr.Zero);
                    SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);

                    var currentStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
                    SetWindowLong(hwnd, GWL_EXSTYLE, currentStyle | WS_EX_DLGMODALFRAME);

                    // SWP_FRAMECHANGED makes Windows apply the changed style now; NOMOVE, NOSIZE
                    // and NOZORDER make it ignore the zero position, size and insert-after
                    // arguments.
                    SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
                };
        }
    }
}
