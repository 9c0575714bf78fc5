/*
 * Holds a catalog object's ids, name, type and dates; InfoTable's constructor copies these fields
 * into a table model.
 */
using System;

namespace ElteBex.DbUpdater.DbModel
{
    public class InfoObj
    {
        public int object_id { get; set; }
        public string name { get; set; }
        public int parent_object_id { get; set; }
        public string typeObj { get; set; }
        public int principal_id { get; set; }
        public int schema_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime modify_date { get; set; }
    }
}
