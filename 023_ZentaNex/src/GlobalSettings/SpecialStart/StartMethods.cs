using CustomElements.Commands;
using ZentaNex.ViewModels.General;
using ZentaNex.Windows.General;

namespace ZentaNex.GlobalSettings.SpecialStart
{
    /// <summary>
    /// Supplied through StartMethodsType; it declares no start methods.
    /// </summary>
    public class StartMethods
    {
    }
}
