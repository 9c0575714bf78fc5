/*
 * A list of DbInfo that keeps a HasSelectedItems flag and raises PropertyChanged for that flag and
 * for CurrentDbInfo. The constructor subscribes to each initial item's PropertyChanged, so an
 * IsSelected change recomputes the flag and every item event is re-raised to the collection's
 * subscribers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rsdn.Framework.Data;

namespace BackupManagerApp.Models
{
    public class DbInfoCollection : System.Collections.Generic.List<DbInfo>, INotifyPropertyChanged
    {
        private bool _hasSelectedItems;
        
        public event PropertyChangedEventHandler PropertyChanged;

        public bool HasSelectedItems 
        { 
            get => _hasSelectedItems;
            private set
            {
                // Notifies only on a real change, so selecting a second item while one is already
                // selected raises nothing.
                if (_hasSelectedItems != value)
                {
                    _hasSelectedItems = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasSelectedItems)));
                }
            }
        }

        private DbInfo _currentDbInfo;
        public DbInfo CurrentDbInfo 
        { 
            get => _currentDbInfo;
            set
            {
                // Raises the event on every assignment, even when the same item is set again.
                _currentDbInfo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentDbInfo)));
            }
        }

        // Конструктор — принимает список DbInfo и передаёт его в базовый конструктор List
        public DbInfoCollection(IEnumerable<DbInfo> dbList) : base(dbList)
        {
            // Initialize PropertyChanged subscriptions for existing items
            foreach (var item in this)
            {
                item.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "IsSelected")
                        CheckSelectedItems();
                    
                    // Propagate the event to the collection's subscribers
                    PropertyChanged?.Invoke(sender, e);
                };
            }
            
            // The flag starts false, so this sets it to true only if an initial item is already
            // selected.
            CheckSelectedItems();
        }

        private void CheckSelectedItems()
        {
            // Scans the whole list on each call and gives false for an empty list.
            HasSelectedItems = this.Any(item => item.IsSelected);
        }
    }
}
