namespace Client.Base.Models
{
    /// <summary>
    /// A provider entry of a provider picker; Id -1 stands for the header entry ("all").
    /// </summary>
    public class ProviderForSearch
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
