/*
 * Holds identifying details of one database: clinic and web ids, database name, business name,
 * address, computer name and an optional release date. The constructor sets every value, and the
 * private setters keep them read-only from outside the class. Only WebId can change later, through
 * ResetWebId.
 */
using System;

namespace Veldenia.Models
{
    [Serializable]
    public class DatabaseInfo
    {
        public string ClinicId { get; private set; }
        public string WebId { get; private set; }
        public string DbName { get; private set; }
        public string BusinessName { get; private set; }
        public string Address { get; private set; }
        public string ComputerName { get; private set; }
        public DateTime? ReleaseDate { get; private set; }
        public DatabaseInfo(string clinicId, string webId, string dbName, string businessName, string address, string computerName, DateTime? releaseDate)
        {
            this.ClinicId = clinicId;
            this.WebId = webId;
            this.DbName = dbName;
            this.BusinessName = businessName;
            this.Address = address;
            this.ComputerName = computerName;
            this.ReleaseDate = releaseDate;
        }
        /// <summary>
        /// Stores the new id exactly as given, null included.
        /// </summary>
        public void ResetWebId(string newWebId)
        {
            WebId = newWebId;
        }
    }
}
