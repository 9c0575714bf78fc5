/*
 * Internal interface giving a window a settable reference to a previous Window.
 */
using System.Windows;

namespace Client.Base.Windows
{
    interface IFollowing
    {
        Window PreviousWindow { get; set; }
    }
}
