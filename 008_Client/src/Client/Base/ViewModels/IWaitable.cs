/*
 * Declares paired WaitBegin and WaitEnd calls that implementers supply for waits.
 */
namespace Client.Base.ViewModels
{
    public interface IWaitable
    {
        void WaitBegin();
        void WaitEnd();
    }
}
