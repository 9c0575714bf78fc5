namespace Veldenia.Models
{
    /// <summary>
    /// A bookable provider as the online booking lists it.
    /// </summary>
    public class Provider
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
