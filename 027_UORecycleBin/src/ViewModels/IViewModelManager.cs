/*
 * Contract for exposing the WPF Window used as the owner window.
 */
using System.Windows;

namespace UO_Recycle_Bin.ViewModels;

public interface IViewModelManager
{
    Window OwnerWindow { get; }
}
