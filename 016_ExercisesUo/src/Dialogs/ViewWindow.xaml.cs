using System;
using System.Collections.Generic;
using System.IO;

namespace Exercises.Uo.Dialogs
{
    /// <summary>
    /// Shows a program's PDF file; each open viewer stays in ViewWindows until it is closed, titled with the
    /// file name without extension.
    /// </summary>
    public partial class ViewWindow
    {
        public static List<ViewWindow> ViewWindows { get; } = new List<ViewWindow>();

        public ViewWindow(string filePath)
        {
            InitializeComponent();
            Title = Path.GetFileNameWithoutExtension(filePath) ?? "";
            ViewWindows.Add(this);
            Browser.Navigate(new Uri(filePath));
        }

        private void ViewWindowOnClosed(object sender, EventArgs e)
        {
            ViewWindows.Remove(this);
        }
    }
}
