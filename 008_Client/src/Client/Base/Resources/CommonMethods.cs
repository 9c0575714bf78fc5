namespace Client.Base.Resources
{
    /// <summary>
    /// Shared helpers that the modules import with "using static"; the shell uses none yet.
    /// </summary>
    public static class CommonMethods
    {
    }
}
