/*
 * Carries one string, name, and nothing else.
 */
namespace Veldenia.Models
{
    public class StoredProcedureInfo
    {
        public string name { get; set; }
    }
}
