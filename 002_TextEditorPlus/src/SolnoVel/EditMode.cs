namespace SolnoVel;

/// <summary>
/// This enum defines edit mode of the controls
/// </summary>
public enum EditMode
{
    /// <summary>
    /// Enables all control
    /// </summary>
    Edit,

    /// <summary>
    /// Disables all control
    /// </summary>
    View
}
