/*
 * One licence row: number and status text, plus two dates that stay null when absent.
 */
using System;

namespace Pelterel.HcaiPms.Client.Models
{
    [Serializable]
    public class FacilityLicenseLineModel
    {
        public string License_Number { get; set; }
        public string License_Status { get; set; }
        public DateTime? License_Last_Modified_Date { get; set; }
        public DateTime? License_End_Date { get; set; }
    }
}
