/*
 * Holds a column's identity seed and increment, matched to the column by object_id and column_id.
 */
namespace ElteBex.DbUpdater.DbModel
{
    public class InfoIdentity
    {
        public int object_id { get; set; }
        public int column_id { get; set; }
        public int seed_value { get; set; }
        public int increment_value { get; set; }
    }
}
