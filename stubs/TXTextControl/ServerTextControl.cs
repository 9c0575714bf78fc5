// Stand-in for TX Text Control's ServerTextControl (commercial, not served): a text control without UI.
// It keeps the document as text: files are read and written as UTF-8 text (no format conversion, no PDF renderer).
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

namespace TXTextControl
{
    public class ServerTextControl : IDisposable
    {
        public string Text { get; set; } = string.Empty;

        public void Create() => Text = string.Empty;

        public void Load(string path, StreamType type) => Text = File.ReadAllText(path);

        public void Save(string path, StreamType type) => File.WriteAllText(path, Text);

        /// <summary>Prints the text, one page, through the given print document.</summary>
        public void Print(PrintDocument printDocument)
        {
            PrintPageEventHandler printPage = (s, e) =>
            {
                using (var font = new Font(FontFamily.GenericSerif, 11))
                    e.Graphics.DrawString(Text, font, Brushes.Black, e.MarginBounds);
            };
            printDocument.PrintPage += printPage;
            try { printDocument.Print(); }
            finally { printDocument.PrintPage -= printPage; }
        }

        public void Dispose() { }
    }
}
