namespace eClaim.Resources
{
    /// <summary>
    /// Captions of the error messages, by the document they concern.
    /// </summary>
    public static class ErrorMessageAddresser
    {
        public const string Predetermination = "Predetermination";
    }
}
