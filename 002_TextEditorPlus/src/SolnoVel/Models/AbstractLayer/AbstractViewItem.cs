/*
 * Only IsExpanded raises PropertyChanged. Name, Icon and Focusable are plain properties, so bound
 * views do not see changes made to them after binding.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace SolnoVel.Models.AbstractLayer;

/// <summary>Common part of the tree items (fields and parameters): name, icon, expanded state.</summary>
public abstract class AbstractViewItem : INotifyPropertyChanged
{
    private bool isExpanded;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Name { get; set; }

    public ImageSource Icon { get; set; }

    public bool IsExpanded
    {
        get => isExpanded;
        // The event is raised on every set, even when the value does not change.
        set { isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); }
    }

    public bool Focusable { get; set; }

    protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
