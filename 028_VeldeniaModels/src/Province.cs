/*
 * Maps a province: its ProvCode text and its ProvName text.
 */
namespace Veldenia.Models
{
    public class Province
    {
        public string ProvCode { get; set; }
        public string ProvName { get; set; }
    }
}
