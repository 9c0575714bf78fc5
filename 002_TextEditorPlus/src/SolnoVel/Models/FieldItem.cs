using System.Collections.ObjectModel;
using System.Windows.Input;
using SolnoVel.Models.AbstractLayer;

namespace SolnoVel.Models;

/// <summary>
/// A node of the insertable-fields tree: a group (with FieldItems) or a field that Command inserts.
/// DataSourceName names the object or query the field comes from.
/// </summary>
public class FieldItem : AbstractViewItem
{
    private ObservableCollection<FieldItem> fieldItems;

    public string DataSourceName { get; set; }

    public ICommand Command { get; set; }

    public ObservableCollection<FieldItem> FieldItems
    {
        get => fieldItems;
        set { fieldItems = value; OnPropertyChanged(nameof(FieldItems)); }
    }
}
