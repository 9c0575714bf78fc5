namespace Veldenia.Models
{
    /// <summary>
    /// A bookable activity of a provider as the online booking lists it.
    /// </summary>
    public class Treatment
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Duration { get; set; }
    }
}
