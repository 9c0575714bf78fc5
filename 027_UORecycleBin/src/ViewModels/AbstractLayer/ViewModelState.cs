/*
 * Four view-model states with implicit values 0 to 3: idle, busy, adding and editing.
 */
namespace UO_Recycle_Bin.ViewModels.AbstractLayer;

public enum ViewModelState
{
    idle,
    busy,
    adding,
    editing
}
