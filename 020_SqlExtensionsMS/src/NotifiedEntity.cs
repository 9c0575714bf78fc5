/*
 * A bindable base class that raises PropertyChanged, either for its own LastException property or
 * for a name that a subclass passes explicitly or that the compiler fills in.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SqlExtensions.MS
{
    /// <summary>
    /// Bindable base of the lookup classes; LastException holds the error of the last failed call.
    /// </summary>
    public abstract class NotifiedEntity : INotifyPropertyChanged
    {
        private Exception _lastException;

        public event PropertyChangedEventHandler PropertyChanged;

        public Exception LastException
        {
            get { return _lastException; }
            set
            {
                _lastException = value;
                // The name is a string literal, so it has to be kept equal to the property's name
                // by hand. Otherwise a binding on LastException stops updating.
                RaisePropertyChanged(@"LastException");
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call reads the event once and does nothing when no handler is
            // attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// CallerMemberName makes the compiler pass the calling member's name. A property setter
        /// can call this with no argument and raise the event for itself.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
