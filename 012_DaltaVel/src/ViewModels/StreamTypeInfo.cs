/*
 * Pairs a numeric stream type with its display name.
 */
namespace DaltaVel.ViewModels
{
    public class StreamTypeInfo
    {
        public int StreamType { get; set; }
        public string Name { get; set; }
    }
}
