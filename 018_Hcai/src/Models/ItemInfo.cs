/*
 * Plain holder that pairs an integer id with a name.
 */
namespace Hcai.Models
{
    public class ItemInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
