using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Client.Base.Models
{
    /// <summary>
    /// A named value a view binds to, e.g. whether an expander is open.
    /// </summary>
    public class BindingObject : INotifyPropertyChanged
    {
        private object _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public object Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }

    /// <summary>
    /// Named values; a view binds to one by its name: "[PayeeExpander].Value".
    /// </summary>
    public class BindingObjectCollection : ObservableCollection<BindingObject>
    {
        public BindingObjectCollection(IEnumerable<BindingObject> items) : base(items)
        {
        }

        public BindingObject this[string name] => this.FirstOrDefault(item => item.Name == name);
    }
}
