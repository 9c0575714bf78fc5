/*
 * One entry of the server list with its connection details. TotalName is a display label of the
 * server name with the database in parentheses, e.g. "SRV1 (CPR)", or the server name alone when
 * the database name is null or empty.
 */
namespace TextEditorPlus
{
    public class DbDescription
    {
        public bool IsDefault { get; set; }
        public string ServerName { get; set; }
        public string IpAddress { get; set; }
        public string ServerVersion { get; set; }
        public string DatabaseName { get; set; }
        public string DisplayName { get; set; }

        public string TotalName
        {
            get 
            {
                var databaseName = string.IsNullOrEmpty(DatabaseName) ? string.Empty : " (" + DatabaseName + ")";
                return ServerName + databaseName;
            }
        }
    }
}
