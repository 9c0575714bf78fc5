/*
 * Carries one column's catalog metadata under the catalog's own field names, keyed to its table by
 * object_id; InfoTable's constructor fills Constraint when default_object_id is positive and
 * Identity when is_identity is set.
 */
namespace ElteBex.DbUpdater.DbModel
{
    public class InfoColumn
    {
        public int object_id { get; set; }
        public string name { get; set; }
        public int column_id { get; set; }
        public int user_type_id { get; set; }
        public string userTypeName { get; set; }
        public int max_length { get; set; }
        public bool is_identity { get; set; }
        public bool is_nullable { get; set; }
        public int precision { get; set; }
        public int scale { get; set; }
        public string collation_name { get; set; }
        public int default_object_id { get; set; }
        public InfoConstraint Constraint { get; set; }
        public InfoIdentity Identity { get; set; }
    }
}
