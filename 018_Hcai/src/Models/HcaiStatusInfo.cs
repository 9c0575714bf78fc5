/*
 * Pairs an HcaiStatus value with a display name, as a plain data holder.
 */
using Pelterel.HcaiPms.Client.Enums;

namespace Hcai.Models
{
    public class HcaiStatusInfo
    {
        public HcaiStatus Status { get; set; }
        public string Name { get; set; }
    }
}
