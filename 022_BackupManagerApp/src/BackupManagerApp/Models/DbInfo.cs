/*
 * Describes one database for listing and selection: server, name, description, version, selection,
 * repository inclusion, status text and backup schedule. IncludeRepository and IsSelected notify
 * only on a real change, while Status and BackupSchedule notify on every assignment. The
 * auto-properties never notify.
 */
using BackupInfrastructure.Models;
using BackupManagerApp.Models.AbstractLayer;

namespace BackupManagerApp.Models
{
    public class DbInfo : NotifiedEntity
    {
        public string ServerName { get; set; }

        /// <summary>
        /// For ServerName HOST\SQL01 this gives SQL01. Without a backslash it gives an empty
        /// string, and a null or empty ServerName is returned as it is.
        /// </summary>
        public string InstanceName
        {
            get
            {
                if(string.IsNullOrEmpty(ServerName))
                    return ServerName;

                string[] instAr = ServerName.Split('\\');
                return instAr.Length <= 1 ? string.Empty : instAr[1];
            }
        }

        public string DbName { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Defaults to true, so a new entry includes its repository unless this is cleared.
        /// </summary>
        private bool _includeRepository = true;
        public bool IncludeRepository
        {
            get => _includeRepository;
            set
            {
                if (_includeRepository == value)
                    return;
                _includeRepository = value;
                NotifyPropertyChanged("IncludeRepository");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                NotifyPropertyChanged("Status");
            }
        }

		private BackupSchedule _backupSchedule;
		public BackupSchedule BackupSchedule
		{
			get => _backupSchedule;
			set
			{
				_backupSchedule = value;
				NotifyPropertyChanged("BackupSchedule");
			}
		}

		public string Version { get; set; }
	}
}
