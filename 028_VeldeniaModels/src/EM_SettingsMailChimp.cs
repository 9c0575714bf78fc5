/*
 * Sync settings: an API key and SSL switch, a status byte, the list's name and ID, the last sync
 * date and message, a sync frequency, and four boolean F flags plus a gender tag string.
 */
using System;

namespace Veldenia.Models
{
    public class EM_SettingsMailChimp
    {
        public int ID { get; set; }
        public string ApiKey { get; set; }
        public bool DisableSSL { get; set; }
        public byte Status { get; set; }
        public string ListName { get; set; }
        public string ListId { get; set; }
        public Nullable<System.DateTime> LastSyncDate { get; set; }
        /// <summary>
        /// LastSyncDate and SyncFrequency are both nullable, so a settings record can exist that
        /// has never synced and has no frequency set.
        /// </summary>
        public Nullable<int> SyncFrequency { get; set; }
        public bool FAddress { get; set; }
        public bool FBirthday { get; set; }
        public bool FMobile { get; set; }
        public bool FGender { get; set; }
        public string LastSyncMessage { get; set; }
        public string FTagGender { get; set; }
    }
}
