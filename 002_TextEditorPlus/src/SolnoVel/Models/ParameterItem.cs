using System.Collections.ObjectModel;
using SolnoVel.Models.AbstractLayer;

namespace SolnoVel.Models;

/// <summary>A node of the SQL parameters tree: the root or one parameter.</summary>
public class ParameterItem : AbstractViewItem, IParameterItem
{
    private ObservableCollection<ParameterItem> parameterItems;

    public ObservableCollection<ParameterItem> ParameterItems
    {
        get => parameterItems;
        set { parameterItems = value; OnPropertyChanged(nameof(ParameterItems)); }
    }
}
