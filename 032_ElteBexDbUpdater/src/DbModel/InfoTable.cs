/*
 * Builds a table model from a catalog object and links each of its columns to its default
 * constraint and identity settings, using lists held by a DbWorker. Columns and DefConstraints
 * filter the worker's lists by object_id on every read instead of storing a copy.
 */
using System;
using System.Linq;

namespace ElteBex.DbUpdater.DbModel
{
    public class InfoTable
    {
        //---------------------------------------------------------------------------------
        public InfoTable(DbWorker vmDb, InfoObj obj)
        {
            _vmDb = vmDb;
            object_id = obj.object_id;
            Name = obj.name;
            parent_object_id = obj.parent_object_id;
            typeObj = obj.typeObj;
            principal_id = obj.principal_id;
            schema_id = obj.schema_id;
            create_date = obj.create_date;
            modify_date = obj.modify_date;

            // The loop reads Columns, which needs _vmDb and object_id, so both must be set above
            // it.
            foreach (var column in Columns)
            {
                // Columns with no positive default_object_id, or with no matching constraint, keep
                // a null Constraint; FirstOrDefault likewise leaves Identity null when no identity
                // row matches.
                if (column.default_object_id > 0)
                {
                    column.Constraint = DefConstraints.FirstOrDefault(c => c.object_id.Equals(column.default_object_id));
                }
                if (column.is_identity)
                {
                    column.Identity = _vmDb.AllIdentities.FirstOrDefault(i => i.object_id.Equals(object_id) && i.column_id.Equals(column.column_id));
                }
            }
        }

        private readonly DbWorker _vmDb;

        public int object_id { get; set; }
        public string Name { get; set; }
        public int parent_object_id { get; set; }
        public string typeObj { get; set; }
        public int principal_id { get; set; }
        public int schema_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime modify_date { get; set; }
        public InfoColumn[] Columns => _vmDb.AllColumns.Where(c => c.object_id == object_id).ToArray();

        private InfoConstraint[] DefConstraints => _vmDb.AllConstraints.Where(c => c.parent_object_id.Equals(object_id)).ToArray();
    }
}
