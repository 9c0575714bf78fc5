/*
 * Lets an implementer hold a readable and replaceable AbstractMainViewModel.
 */
using Client.Base.ViewModels.AbstractLayer;

namespace Client.Base.ViewModels
{
	public interface IMainViewModelContainer
	{
		AbstractMainViewModel ViewModel { get; set; }
	}
}
