/*
 * Base class giving view models property-change notification; setters call NotifyPropertyChanged
 * without arguments and the compiler fills in the calling property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DymoPrint.Vm
{
    public class VMBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                // A null or empty name is dropped rather than raised to listeners.
                if (string.IsNullOrEmpty(propertyName))
                    return;
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));

            }
        }
    }
}
