/*
 * Holds a column's name and position; ToString wraps the name in square brackets.
 */
namespace ElteBex.DbUpdater.DbModel
{
    public class ColumnInfo
    {
        public int Order { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return $"[{Name}]";
        }
    }
}
