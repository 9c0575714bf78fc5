using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Veldenia.Models.AbstractLayer
{
    /// <summary>
    /// Base of the entities and view models that notify bindings of changed properties.
    /// </summary>
    public abstract class AbstractEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True for a row made on screen that is not stored yet (e.g. the blank entry row of a grid).
        /// </summary>
        public bool IsNewEntity { get; set; }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Mirrors the changes of a notifying view into the mapped collection: added items are
        /// added, removed items are taken out and recorded in removed (when given).
        /// </summary>
        protected void OnCollectionChanged<T>(NotifyCollectionChangedEventArgs e, ICollection<T> target, IList<T> removed)
        {
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                {
                    target.Remove(item);
                    removed?.Add(item);
                }
            }

            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                {
                    target.Add(item);
                }
            }
        }
    }
}
