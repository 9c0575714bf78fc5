using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    [Serializable]
    public enum HcaiQueue
    {
        None,
        Drafts,
        ReadyToSubmit,
        SubmissionFailed,
        SuccessfullyDelivered,
        AdjusterResponse,

        // Other names the Hcai module uses for the queues above.
        Draft = Drafts,
        ReadyToSend = ReadyToSubmit,
        Rs = ReadyToSubmit,
        SendFailed = SubmissionFailed,
        Sf = SubmissionFailed,
        Delivered = SuccessfullyDelivered,
        Sent = SuccessfullyDelivered,
        Adjudicator = AdjusterResponse,

        // Queues that hold no status.
        Submitted,
        AdjudicationStart,
        Processing,
        InvoicesToSubmit,
        InvoicesToSend,
        PendingInvoices,
        Rp,
        Review
    }
}
