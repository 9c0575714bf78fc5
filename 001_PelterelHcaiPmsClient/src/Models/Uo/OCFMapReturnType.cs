/*
 * Result records. OCFMapReturnType carries a document's id, HCAI number, new status, total, two
 * adjuster flags, date and time strings, and an ErrorResult; StatusResponceOcf carries only an
 * ErrorResult. String fields start non-null, NewHcaiStatus defaults to Draft, and Error stays null
 * until set.
 */
using Pelterel.HcaiPms.Client.Enums;
using System;

namespace Pelterel.HcaiPms.Client.Models.Uo
{
    [Serializable]
    public class OCFMapReturnType
    {
        public long Ocfid { get; set; }
        public string HcaiDocumentNumber { get; set; } = "";
        public HcaiStatus NewHcaiStatus { get; set; }
        public float ATotal { get; set; }
        public bool AdjusterResponseStuck { get; set; }
        public bool ForceAdjusterAck { get; set; }
        public string OcfType { get; set; } = "";
        public string StatusDate { get; set; } = "";
        public string StatusTime { get; set; } = "";
        public string MinSentDate { get; set; } = "";

        public ErrorResult Error { get; set; }
    }

    [Serializable]
    public class StatusResponceOcf
    {
        public ErrorResult Error { get; set; }
    }
}
