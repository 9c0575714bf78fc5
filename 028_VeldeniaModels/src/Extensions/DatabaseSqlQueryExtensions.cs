/*
 * Both public methods pass the SQL and parameters to Execute. Execute runs one data reader with
 * the chosen CommandBehavior and hands it to a callback that fills a local list. Each result list
 * is complete before Execute returns, so nothing reads from the connection afterwards.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;

namespace Veldenia.Models.Extensions
{
    /// <summary>
    /// Raw SQL on a context's connection when the columns are not known before: rows as column/value
    /// dictionaries, or only the column names. Parameters are DbParameter objects (e.g. SqlParameter).
    /// </summary>
    public static class DatabaseSqlQueryExtensions
    {
        public static IEnumerable<Dictionary<string, object>> DictionaryListSqlQuery(this Database database, string sql, params object[] parameters)
        {
            var rows = new List<Dictionary<string, object>>();
            Execute(database, sql, parameters, CommandBehavior.Default, reader =>
            {
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        // Keys are column names. If a name repeats, the last column's value is
                        // kept, and database nulls stay as DBNull.Value rather than null.
                        row[reader.GetName(i)] = reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            });
            return rows;
        }

        public static List<string> ColumnNamesListSqlQuery(this Database database, string sql, params object[] parameters)
        {
            var names = new List<string>();
            Execute(database, sql, parameters, CommandBehavior.SchemaOnly,
                reader => names.AddRange(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)));
            return names;
        }

        private static void Execute(Database database, string sql, object[] parameters, CommandBehavior behavior, System.Action<IDataReader> read)
        {
            var connection = database.Connection;
            // A connection the caller already opened is left open afterwards. One opened here is
            // closed in finally, even when the query throws.
            var wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed) connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // A null parameters array is treated as no parameters.
                    foreach (var parameter in parameters ?? new object[0])
                    {
                        command.Parameters.Add(parameter);
                    }
                    using (var reader = command.ExecuteReader(behavior))
                    {
                        read(reader);
                    }
                    // Detaching the parameters lets the same DbParameter objects be added to
                    // another command; a SqlParameter refuses to join a second collection while it
                    // is still in one.
                    command.Parameters.Clear();
                }
            }
            finally
            {
                if (wasClosed) connection.Close();
            }
        }
    }
}
