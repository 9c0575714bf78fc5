// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): plain WPF controls with the members the callers use.
using System;
using System.Windows.Markup;
using Telerik.Windows.Documents.UI.Layers;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>A plain WPF combo box.</summary>
    public class RadComboBox : System.Windows.Controls.ComboBox
    {
    }

    /// <summary>A plain WPF rich text box; DocumentContentChanged is raised on every text change.</summary>
    public class RadRichTextBox : System.Windows.Controls.RichTextBox
    {
        public event EventHandler DocumentContentChanged;

        public UILayersBuilder UILayersBuilder { get; set; }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Theme
    {
    }

    public class Office2013Theme : Theme
    {
    }

    /// <summary>Keeps the chosen theme; the plain controls look the same with any theme.</summary>
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }
}

namespace Telerik.Windows.Documents.UI.Layers
{
    public class UILayersBuilder
    {
    }
}
