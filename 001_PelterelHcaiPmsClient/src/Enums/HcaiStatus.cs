using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    /// <summary>
    /// GetQueue and the helper arrays depend on these members. A new status must be added to a
    /// queue, or it will map to None.
    /// </summary>
    [Serializable]
    public enum HcaiStatus
    {
        Draft,
        Created,
        HcaiCompliant,
        Submitted,
        DeliveryFailed,
        InformationError,
        SuccessfullyDelivered,
        WithdrawRequested,
        WithdrawRequestFailed,
        WithdrawGranted,
        WithdrawDenied,
        Pending,
        NotApproved,
        PartiallyApproved,
        Approved,
        DeemedApproved
    }
}
