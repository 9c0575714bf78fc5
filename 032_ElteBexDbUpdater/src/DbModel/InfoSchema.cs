/*
 * Holds a schema's name, id and owning principal id.
 */
namespace ElteBex.DbUpdater.DbModel
{
    public class InfoSchema
    {
        public string name { get; set; }
        public int principal_id { get; set; }
        public int schema_id { get; set; }
    }
}
