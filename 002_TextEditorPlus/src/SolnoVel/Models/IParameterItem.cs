namespace SolnoVel.Models;

/// <summary>
/// Common shape of items that appear in the parameters list.
/// </summary>
public interface IParameterItem
{
    /// <summary>
    /// Gets the name of this parameter
    /// </summary>
    string Name { get; }
}
