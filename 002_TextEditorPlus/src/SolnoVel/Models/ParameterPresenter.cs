using System.ComponentModel;

namespace SolnoVel.Models;

/// <summary>One SQL parameter on the parameters toolbar: its name and the value the user enters.</summary>
public class ParameterPresenter : IParameterItem, INotifyPropertyChanged
{
    public ParameterPresenter(TextEditorPlus.SqlParameter parameter)
    {
        Parameter = parameter;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public TextEditorPlus.SqlParameter Parameter { get; }

    public string Name => Parameter.Name;

    public string Value
    {
        get => Parameter.Value;
        set { Parameter.Value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value))); }
    }
}
