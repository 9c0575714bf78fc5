using System.Windows.Controls;
using TXTextControl.WPF;

namespace SolnoVel;

public static class MenuItemExtensions
{
    private const float Dpi = 96;

    /// <summary>Gives the menu item the text control's icon named by the resource key (e.g. "TXITEM_DeleteField").</summary>
    public static void Apply(this MenuItem menuItem, string txResourceKey)
    {
        menuItem.Tag = txResourceKey;
        menuItem.Icon = new Image { Source = ResourceProvider.GetSmallIcon(txResourceKey, Dpi) };
    }
}
