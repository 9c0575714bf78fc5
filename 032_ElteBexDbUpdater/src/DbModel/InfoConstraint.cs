/*
 * Describes a default constraint on a column and compares two of them by column name and
 * normalized definition.
 */
using System;

namespace ElteBex.DbUpdater.DbModel
{
    public class InfoConstraint : IEquatable<InfoConstraint>
    {
        public int object_id { get; set; }
        public string name { get; set; }
        public int parent_object_id { get; set; }
        public int schema_id { get; set; }
        public bool is_system_named { get; set; }
        public string definition { get; set; }
        public string columnName { get; set; }

        /// <summary>
        /// Strips one outer parenthesis pair only when the text starts with "((": "((0))" becomes
        /// "(0)" and "(0)" stays as is, so both forms compare equal; definition and columnName must
        /// not be null for Equals.
        /// </summary>
        private string Definition => !definition.StartsWith("((")
            ? definition
            : definition.Substring(1, definition.Length - 2);

        public bool Equals(InfoConstraint other)
        {
            return other != null && other.columnName.ToLower().Equals(columnName.ToLower()) && other.Definition.Equals(Definition);
        }
    }
}
