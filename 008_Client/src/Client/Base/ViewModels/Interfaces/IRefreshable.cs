/*
 * Exposes a read-only ExternalRefreshCommand of type ModelCommand to callers.
 */
using CustomElements.Commands;

namespace Client.Base.ViewModels.Interfaces
{
    public interface IRefreshable
    {
        ModelCommand ExternalRefreshCommand { get; }
    }
}
