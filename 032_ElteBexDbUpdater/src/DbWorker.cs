/*
 * Updates one database over a single SqlConnection, which OpenSqlConnection must open before
 * anything else runs and Dispose closes. RunUpdate executes each batch of each SQL file in order
 * and stops at the first failure; it then imports the data files sorted by path. The import reads
 * catalog rows from sys.* through the generic Read helper into lazily filled lists kept for the
 * worker's lifetime. It uses these lists to find the target table and its schema, and bulk-copies
 * rows only into tables that are still empty. Failures go to the Add2Log callback and to the
 * caller's error list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ElteBex.Api.Model;
using ElteBex.Api.Utils;
using ElteBex.Api.Visual;
using ElteBex.DbUpdater.DbModel;
using ElteBex.DbUpdater.Utils;
using static ElteBex.Api.Visual.Delegates;

namespace ElteBex.DbUpdater
{
    /// <summary>
    /// Updates one database: runs the release's SQL files batch by batch, then fills the empty
    /// tables named by the data files (DataTable XML with its schema, one file per table).
    /// </summary>
    public class DbWorker : IDisposable
    {
        private readonly DatabaseInfo _dbInfo;
        /// <summary>
        /// Optional: every use goes through ?.Invoke, so null silences the log.
        /// </summary>
        private readonly Add2Log _cbAdd2Log;
        private SqlConnection _connection;
        private List<InfoSchema> _schemas;
        private List<InfoTable> _tables;
        private List<InfoColumn> _columns;
        private List<InfoConstraint> _constraints;
        private List<InfoIdentity> _identities;

        #region Init
        //-------------------------------------------------------------------------------------------
        public DbWorker(DatabaseInfo dbInfo, Add2Log cbAdd2Log)
        {
            _dbInfo = dbInfo;
            _cbAdd2Log = cbAdd2Log;
        }

        //-------------------------------------------------------------------------------------------
        public bool OpenSqlConnection()
        {
            try
            {
                // The connection is kept in the field so that every query and the bulk copy share
                // it; it stays open until Dispose.
                _connection = new SqlConnection(_dbInfo.ConnectionString);
                _connection.Open();
                return true;
            }
            catch (Exception e)
            {
                _cbAdd2Log?.Invoke($"Connection failed [{_dbInfo.ServerName}]\\[{_dbInfo.DbName}]: {UpdateUtils.InnerMessage(e)}", true);
                return false;
            }
        }

        public void Dispose()
        {
            // Disposing also closes the connection. Setting the field to null makes a second
            // Dispose do nothing.
            _connection?.Dispose();
            _connection = null;
        }
        #endregion Init

        #region Schema
        //-------------------------------------------------------------------------------------------
        // Rows of sys.* are read once, after the scripts, so InfoTable links the same objects each time
        public IEnumerable<InfoSchema> AllSchemas => _schemas ?? (_schemas = Read("select name, principal_id, schema_id from sys.schemas",
            r => new InfoSchema { name = r.GetString(0), principal_id = Convert.ToInt32(r[1]), schema_id = r.GetInt32(2) }));

        /// <summary>
        /// Joining sys.types by user_type_id gives the declared type name, and the join with
        /// sys.objects keeps only user tables (type 'U'). Convert.ToInt32 is used for the smallint
        /// and tinyint columns, where GetInt32 would throw.
        /// </summary>
        public IEnumerable<InfoColumn> AllColumns => _columns ?? (_columns = Read(
            @"select c.object_id, c.name, c.column_id, c.user_type_id, t.name, c.max_length, c.is_identity, c.is_nullable, c.precision, c.scale, c.collation_name, c.default_object_id
              from sys.columns c join sys.types t on t.user_type_id = c.user_type_id join sys.objects o on o.object_id = c.object_id where o.type = 'U'",
            r => new InfoColumn
            {
                object_id = r.GetInt32(0), name = r.GetString(1), column_id = r.GetInt32(2), user_type_id = r.GetInt32(3), userTypeName = r.GetString(4),
                max_length = Convert.ToInt32(r[5]), is_identity = r.GetBoolean(6), is_nullable = r.GetBoolean(7), precision = Convert.ToInt32(r[8]),
                scale = Convert.ToInt32(r[9]), collation_name = r.IsDBNull(10) ? null : r.GetString(10), default_object_id = r.GetInt32(11)
            }));

        /// <summary>
        /// Only default constraints are read. The join with sys.columns on the parent table and
        /// column gives each default the name of the column it belongs to.
        /// </summary>
        public IEnumerable<InfoConstraint> AllConstraints => _constraints ?? (_constraints = Read(
            @"select d.object_id, d.name, d.parent_object_id, d.schema_id, d.is_system_named, d.definition, c.name
              from sys.default_constraints d join sys.columns c on c.object_id = d.parent_object_id and c.column_id = d.parent_column_id",
            r => new InfoConstraint
            {
                object_id = r.GetInt32(0), name = r.GetString(1), parent_object_id = r.GetInt32(2), schema_id = r.GetInt32(3),
                is_system_named = r.GetBoolean(4), definition = r.GetString(5), columnName = r.GetString(6)
            }));

        /// <summary>
        /// seed_value and increment_value are sql_variant columns, so they go through
        /// Convert.ToInt32 instead of a typed getter.
        /// </summary>
        public IEnumerable<InfoIdentity> AllIdentities => _identities ?? (_identities = Read(
            "select object_id, column_id, seed_value, increment_value from sys.identity_columns",
            r => new InfoIdentity { object_id = r.GetInt32(0), column_id = r.GetInt32(1), seed_value = Convert.ToInt32(r[2]), increment_value = Convert.ToInt32(r[3]) }));

        /// <summary>
        /// Each user-table row becomes an InfoObj and is then wrapped in an InfoTable that is given
        /// this worker. The type column is char(2), hence the Trim; a null principal_id becomes 0.
        /// </summary>
        public IEnumerable<InfoTable> Tables => _tables ?? (_tables = Read(
            "select object_id, name, parent_object_id, type, principal_id, schema_id, create_date, modify_date from sys.objects where type = 'U'",
            r => new InfoObj
            {
                object_id = r.GetInt32(0), name = r.GetString(1), parent_object_id = r.GetInt32(2), typeObj = r.GetString(3).Trim(),
                principal_id = r.IsDBNull(4) ? 0 : r.GetInt32(4), schema_id = r.GetInt32(5), create_date = r.GetDateTime(6), modify_date = r.GetDateTime(7)
            }).Select(o => new InfoTable(this, o)).ToList());

        //-------------------------------------------------------------------------------------------
        private List<T> Read<T>(string sql, Func<SqlDataReader, T> make)
        {
            // Runs the query on the shared connection and maps each row with make, in reader
            // order. An empty result gives an empty list, and the reader is disposed before the
            // list is returned.
            var result = new List<T>();
            using (var cm = new SqlCommand(sql, _connection))
            using (var r = cm.ExecuteReader())
            {
                while (r.Read())
                {
                    result.Add(make(r));
                }
            }
            return result;
        }
        #endregion Schema

        #region Update
        //-------------------------------------------------------------------------------------------
        public bool RunUpdate(ReleaseInfo currentVersion, DateTime releaseDate, string[] sqlFiles, List<string> errors, string dataPath)
        {
            // A null currentVersion prints an empty version and date through the null-conditional
            // operators.
            _cbAdd2Log?.Invoke($"[{_dbInfo.ServerName}]\\[{_dbInfo.DbName}]: {currentVersion?.AppVersion} ({currentVersion?.ReleaseDate:yyyy-MM-dd}) -> release {releaseDate:yyyy-MM-dd}", true);
            // A null file list counts as no files, so the run goes straight to the data import.
            foreach (var sqlFile in sqlFiles ?? new string[0])
            {
                try
                {
                    // SqlScriptHelper splits each file into batches, which run one by one with a
                    // 1800-second (30-minute) timeout. There is no transaction here, so batches
                    // before a failing one stay applied.
                    foreach (var script in SqlScriptHelper.GetOtherSqlScripts(sqlFile))
                    {
                        using (var cm = new SqlCommand(script, _connection) { CommandTimeout = 1800 })
                        {
                            cm.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    // The first failing file ends the whole update: later files and the data
                    // import are skipped, and false is returned.
                    Delegates.Add(errors, $"Script '{Path.GetFileName(sqlFile)}' failed [{_dbInfo.ServerName}]\\[{_dbInfo.DbName}]: {UpdateUtils.InnerMessage(e)}", _cbAdd2Log);
                    return false;
                }
            }

            // A null, empty or absent data folder is not an error; the update counts as done.
            if (string.IsNullOrEmpty(dataPath) || !Directory.Exists(dataPath)) return true;
            // Sorting by full path fixes the load order, for example a.xml before b.xml. The first
            // file that fails stops the remaining imports.
            foreach (var dataFile in Directory.GetFiles(dataPath, "*.xml").OrderBy(f => f))
            {
                try
                {
                    ImportData(dataFile);
                }
                catch (Exception e)
                {
                    Delegates.Add(errors, $"Data '{Path.GetFileName(dataFile)}' failed [{_dbInfo.ServerName}]\\[{_dbInfo.DbName}]: {UpdateUtils.InnerMessage(e)}", _cbAdd2Log);
                    return false;
                }
            }
            return true;
        }

        //-------------------------------------------------------------------------------------------
        // The file's name is the table's; a table that already holds rows is left as it is
        private void ImportData(string dataFile)
        {
            // The lookup ignores case and schema: the first table named like the file, in any
            // schema, is used.
            var tableName = Path.GetFileNameWithoutExtension(dataFile);
            var table = Tables.FirstOrDefault(t => string.Equals(t.Name, tableName, StringComparison.OrdinalIgnoreCase));
            if (table == null)
            {
                _cbAdd2Log?.Invoke($"Data '{tableName}': no such table, skipped", true);
                return;
            }
            var schema = AllSchemas.First(s => s.schema_id == table.schema_id).name;
            // Both parts are bracketed with ']' doubled, so a name such as a]b becomes [a]]b] and
            // can be placed in the SQL text.
            var fullName = $"[{schema.Replace("]", "]]")}].[{table.Name.Replace("]", "]]")}]";
            using (var cm = new SqlCommand($"select count(*) from {fullName}", _connection))
            {
                // count(*) returns int, so the unboxing cast holds. A single existing row is
                // enough to skip the file.
                if ((int)cm.ExecuteScalar() > 0)
                {
                    _cbAdd2Log?.Invoke($"Data '{tableName}': table has rows, kept", true);
                    return;
                }
            }

            var data = XmlHelper.Xml2DataTable(table.Name, File.ReadAllText(dataFile));
            var target = new DataTable(table.Name);
            // The condition where 1 = 0 returns no rows, so FillSchema reads only the table's
            // columns and types into target.
            using (var da = new SqlDataAdapter($"select * from {fullName} where 1 = 0", _connection))
            {
                da.FillSchema(target, SchemaType.Source);
            }
            // When Service.DataTableEquals reports a difference, the rows are rebuilt in a table
            // shaped like the target. Otherwise the file's table is bulk-copied as it is.
            if (!Service.DataTableEquals(data, target))
            {
                // Columns are matched by name; a required column the file lacks gets its type's default
                var columns = table.Columns;
                foreach (DataRow row in data.Rows)
                {
                    var newRow = target.NewRow();
                    foreach (var c in columns)
                    {
                        // A value is copied only when the file has the column and the value is not
                        // null. Other nullable or defaulted columns stay DBNull, which the bulk
                        // copy, run without KeepNulls, replaces with the column default.
                        if (data.Columns.Contains(c.name) && row[c.name] != DBNull.Value)
                            newRow[c.name] = row[c.name];
                        else if (!c.is_nullable && !c.is_identity && c.Constraint == null)
                            newRow[c.name] = Service.DefaultByType(c.user_type_id);
                    }
                    target.Rows.Add(newRow);
                }
                data = target;
            }
            // KeepIdentity writes the file's identity values instead of letting the server number
            // the rows. The timeout matches the one used for the scripts.
            using (var bulk = new SqlBulkCopy(_connection, SqlBulkCopyOptions.KeepIdentity, null) { DestinationTableName = fullName, BulkCopyTimeout = 1800 })
            {
                foreach (DataColumn c in data.Columns)
                {
                    // Each source column maps to the target column of the same name.
                    // DataColumnCollection's name lookup falls back to a case-insensitive match,
                    // so the target's spelling is used.
                    bulk.ColumnMappings.Add(c.ColumnName, target.Columns[c.ColumnName].ColumnName);
                }
                bulk.WriteToServer(data);
            }
            _cbAdd2Log?.Invoke($"Data '{tableName}': {data.Rows.Count} rows", true);
        }
        #endregion Update
    }
}
