/*
 * Base class for view models: derived classes call NotifyPropertyChanged with a property name so
 * that WPF bindings to that property refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace ElteBex.Vm
{
    public abstract class VMBase : INotifyPropertyChanged
    {
        public static Application MyApp => Application.Current;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
