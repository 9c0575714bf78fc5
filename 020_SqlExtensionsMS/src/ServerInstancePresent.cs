/*
 * Holds a SQL Server instance's name, version string and protocol list, raising a property-change
 * notification on every assignment. LocalMachine fills it from the registry, and
 * LocalServerPresent extends it.
 */
namespace SqlExtensions.MS
{
    public class ServerInstancePresent : NotifiedEntity
    {
        private string _instanceName;
        private string _currentVersion;
        private string[] _protocolList;

        public string InstanceName
        {
            get { return _instanceName; }
            set
            {
                _instanceName = value;
                RaisePropertyChanged(@"InstanceName");
            }
        }

        public string CurrentVersion
        {
            get { return _currentVersion; }
            set
            {
                _currentVersion = value;
                RaisePropertyChanged(@"CurrentVersion");
            }
        }

        /// <summary>
        /// Holds null when the registry ProtocolList value is not a string array, because it is
        /// assigned through an as cast.
        /// </summary>
        public string[] ProtocolList
        {
            get { return _protocolList; }
            set
            {
                _protocolList = value;
                RaisePropertyChanged(@"ProtocolList");
            }
        }
    }
}
