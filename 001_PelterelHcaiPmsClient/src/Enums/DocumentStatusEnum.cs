/*
 * Document states numbered 0 to 9. The names repeat some HcaiStatus members, but the numbers
 * differ because HcaiStatus puts Created at 1.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum DocumentStatusEnum
    {
        Draft,
        HcaiCompliant,
        Submitted,
        DeliveryFailed,
        InformationError,
        SuccessfullyDelivered,
        NotApproved,
        PartiallyApproved,
        Approved,
        DeemedApproved
    }    
}
