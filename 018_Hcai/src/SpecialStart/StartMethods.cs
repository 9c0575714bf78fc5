namespace Hcai.SpecialStart
{
    /// <summary>
    /// Supplied to the shell through Module.StartMethodsType; the module declares no start methods.
    /// </summary>
    public static class StartMethods
    {
    }
}
