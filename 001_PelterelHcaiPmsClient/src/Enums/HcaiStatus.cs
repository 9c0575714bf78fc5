/*
 * Document statuses numbered implicitly from 0. Inserting or reordering a member shifts every
 * later number, changing how the queue and status tables in HcaiQueueHelper and HcaiStatusHelper
 * line up with stored values.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum HcaiStatus
    {
        /// <summary>
        /// Draft is 0, the default of an unset HcaiStatus, such as OCFMapReturnType.NewHcaiStatus
        /// before it is assigned.
        /// </summary>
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
        DeemedApproved,

        // Further statuses used by the Hcai module. They come after the stored codes 0 to 15 and
        // belong to no queue.
        Documentended,
        AdjusterApprovedNotWithdraw,
        AdjusterNotApprovedNotWithdrawn,
        AdjusterPartialApprovedNotWithdrawn,
        ReceivedByAdjuster,
        PartiallyAdjusted,
        Adjusted,
        FullyApproved,
        Received,
        Urgent,
        UrgentResponse,
        Ready,
        AdjSent,
        Sent,
        Reply,
        Complete,
        HasReply,
        ApprovedAsAmended,
        ForResponse,
        DocumentApproved,
        DocumentApprovedwithchanges,
        FinalAssessment,
        FinalAssessmentVoid,
        Partly,
        NewWaitingConfirmation,
        Resubmission,
        CancelledByAdjuster,
        Accepted,
        Adjudicated,
        Rejected
    }
}
