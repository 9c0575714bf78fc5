/*
 * Compares two DataTable column layouts and picks a placeholder value for a SQL type id.
 */
using System;
using System.Data;
using System.Linq;

namespace ElteBex.DbUpdater.Utils
{
    public static class Service
    {
        public static bool DataTableEquals(DataTable t1, DataTable t2)
        {
            // Columns are compared by position, not looked up by name; rows aren't compared at
            // all.
            if (t1.Columns.Count != t2.Columns.Count) return false;
            for (var i = 0; i < t1.Columns.Count; i++)
            {
                // находим столбец
                var c1 = t1.Columns[i];
                var c2 = t2.Columns[i];
                if (c1.ColumnName.ToLower() != c2.ColumnName.ToLower()) return false;
                if (c1.DataType != c2.DataType) return false;
                if (c1.AllowDBNull != c2.AllowDBNull) return false;
                if (c1.AutoIncrement != c2.AutoIncrement) return false;
                // MaxLength only requires t1's length to be no greater than t2's, so the check is
                // one-way: 50 against 100 passes, 100 against 50 fails.
                if (c1.MaxLength > c2.MaxLength) return false;
            }
            return true;
        }

        public static object DefaultByType(int userTypeId)
        {
            // Returns a C# value for each listed type id; ids not listed fall through to an empty
            // string.
            switch (userTypeId)
            {
                case 167: // varchar		varchar
                case 175: // char			char
                case 231: // nvarchar		nvarchar
                    return "";

                case 122: // smallmoney
                case 127: // bigint
                case 60: // money
                case 62: // float
                case 52: // smallint
                case 56: // int
                case 108: // numeric
                case 104: // bit
                case 59: // real
                case 48: // tinyint
                case 106: // decimal
                    return 0;

                case 36: // uniqueidentifier
                    // This case returns SQL expression text rather than a Guid value.
                    return "cast(cast(0 as binary) as uniqueidentifier)";

                case 41: // time
                    return TimeSpan.FromSeconds(0);

                case 42: // datetime2
                case 61: // datetime
                    // DateTime.Now is read at each call, so the value is the current local time.
                    return DateTime.Now;

                case 165: // varbinary    varbinary
                case 173: // binary		binary
                    return new byte[0];

                default:
                    return "";
            }
        }
    }
}
