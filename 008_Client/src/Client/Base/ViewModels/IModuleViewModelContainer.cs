/*
 * Lets an implementer expose a read-only AbstractModuleViewModel.
 */
using Client.Base.ViewModels.AbstractLayer;

namespace Client.Base.ViewModels
{
	public interface IModuleViewModelContainer
	{
		AbstractModuleViewModel ModuleViewModel { get; }
	}
}
