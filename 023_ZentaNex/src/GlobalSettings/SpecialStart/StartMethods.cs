/*
 * Empty type that the settings module reports as its start methods type.
 */
using CustomElements.Commands;

namespace ZentaNex.GlobalSettings.SpecialStart
{
    public class StartMethods
    {
    }
}
