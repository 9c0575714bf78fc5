/*
 * Wraps an HCAIStatusLog record read-only, exposing its fields under view-friendly names and
 * deriving timestamps and a readable status label from them.
 */
using System;
using Pelterel.HcaiPms.Client.Enums;
using Veldenia.Models;

namespace Hcai.Models
{
    public class HcaiStatusLogVm
    {
        private readonly HCAIStatusLog _backend;

        public HcaiStatusLogVm(HCAIStatusLog backend)
        {
            _backend = backend;
        }
        public int StatusOrder => _backend.StatusOrder;
        public string OcfType => _backend.OCFType;
        /// <summary>
        /// When RecordDate is null, this falls back to the status date plus only the time of day of
        /// StatusTime, the same value as TimeStamp.
        /// </summary>
        public DateTime RecordDate => _backend.RecordDate ?? _backend.StatusDate.Add(_backend.StatusTime.TimeOfDay);
        public DateTime TimeStamp => _backend.StatusDate.Add(_backend.StatusTime.TimeOfDay);
        public string ComputerName => _backend.ComputerName;
        public string UserName => _backend.UserName;
        public bool IsCurrentStatus => _backend.IsCurrentStatus;
        /// <summary>
        /// Values outside 0 to 15 are shown as the raw number, so 20 gives "20"; the others are
        /// cast to HcaiStatus and turned into text with ToName.
        /// </summary>
        public string OcfStatus => _backend.OCFStatus < 0 || _backend.OCFStatus > 15 ? $"{_backend.OCFStatus}" : ((HcaiStatus)(byte)_backend.OCFStatus).ToName();
        public string ErrorMsg => _backend.ErrorMsg;
        public bool? Archived => _backend.Archived;
        public string HcaiDocNumber => _backend.HCAIDocNumber;
        public byte LockStatus => _backend.LockStatus;
    }
}
