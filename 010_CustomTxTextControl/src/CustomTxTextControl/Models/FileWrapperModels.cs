/*
 * Holds two small view models. One carries a file's name, raw bytes and binary format. The other
 * wraps a brush and gives it a display name, looked up in a table of the named WPF colors that is
 * built once by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using TXTextControl;
using TX_Text_Control_Words;
using TX_Text_Control_Words.FileHandling;

namespace CustomTxTextControl.Models
{
    public class FileForViewModel
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public BinaryStreamType Type { get; set; }
    }

    public class SolidColorBrushPresenter
    {
        private static Dictionary<string, Color> predefinedColors;

        public SolidColorBrush ColorBrush { get; }

        static SolidColorBrushPresenter()
        {
            predefinedColors = new Dictionary<string, Color>();
            // Each public static property of Colors becomes a name-to-color entry, and
            // GetValue(null) works because those properties are static.
            typeof(System.Windows.Media.Colors).GetProperties().ToList().ForEach(item => predefinedColors.Add(item.Name, (Color)item.GetValue(null)));
        }

        public SolidColorBrushPresenter(SolidColorBrush colorBrush)
        {
            this.ColorBrush = colorBrush;
        }

        /// <summary>
        /// A null brush reads as Default, and a color with no named match gives its text in
        /// #AARRGGBB form; when two names share a color, such as Aqua and Cyan, the one the
        /// dictionary yields first wins.
        /// </summary>
        public string ColorName => this.ColorBrush == null
            ? "Default"
            : predefinedColors.FirstOrDefault(item => item.Value == this.ColorBrush.Color).Key
              ?? ColorBrush.Color.ToString();
    }
}
