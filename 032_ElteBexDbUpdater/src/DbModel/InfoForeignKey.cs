/*
 * Describes a foreign key with its parent and referenced column lists, and decides equality by
 * name and column sets rather than by tables or object ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElteBex.DbUpdater.DbModel
{
    public class InfoForeignKey : IEquatable<InfoForeignKey>
    {
        public int object_id { get; set; }
        public string name { get; set; }
        public int schema_id { get; set; }
        public int parent_object_id { get; set; }
        public string parentTable { get; set; }
        public List<ColumnInfo> ParentColumns { get;  } = new List<ColumnInfo>();
        public int referenced_object_id { get; set; }
        public string referencedTable { get; set; }
        public List<ColumnInfo> ReferencedColumns { get; } = new List<ColumnInfo>();

        public bool Equals(InfoForeignKey other)
        {
            // Names compare ignoring case; each column list must have the same count, and every
            // column of the other key must match one here by name ignoring case, so column order
            // and Order values are not compared.
            return other != null && 
                   other.name.ToLower().Equals(name.ToLower()) && 
                   other.ParentColumns.Count == ParentColumns.Count &&
                   other.ParentColumns.All(c => ParentColumns.Any(o => o.Name.ToLower().Equals(c.Name.ToLower()))) &&
                   other.ReferencedColumns.Count == ReferencedColumns.Count &&
                   other.ReferencedColumns.All(c => ReferencedColumns.Any(o => o.Name.ToLower().Equals(c.Name.ToLower())));
        }
    }
}
