/*
 * Base class that lets derived entities tell subscribers a property changed, skipping the notice
 * when nobody listens or the name is empty.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UniversalInfrastructure.AbstractLayer
{
    [Serializable]
    public abstract class NotifyingEntity : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // A local copy keeps a concurrent unsubscribe from nulling the event between check and
            // call.
            var handler = PropertyChanged;
            if (handler != null && !string.IsNullOrEmpty(propertyName))
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch
                {
                    // Best-effort notification
                }
            }
        }

        /// <summary>
        /// Called without an argument, the compiler supplies the caller's member name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
