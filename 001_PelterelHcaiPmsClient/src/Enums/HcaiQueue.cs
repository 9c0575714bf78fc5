/*
 * Work queues a document can sit in, with None at 0 and five queues at 1 to 5.
 */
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
        /// <summary>
        /// Aliases add no new numbers. Enum.GetValues lists them as repeats of 1 to 5, and ToString
        /// on a shared value may return any of its names.
        /// </summary>
        ReadyToSend = ReadyToSubmit,
        Rs = ReadyToSubmit,
        SendFailed = SubmissionFailed,
        Sf = SubmissionFailed,
        Delivered = SuccessfullyDelivered,
        Sent = SuccessfullyDelivered,
        Adjudicator = AdjusterResponse,
        Submitted = AdjusterResponse,
        AdjudicationStart = SuccessfullyDelivered,
        Processing = Drafts,
        InvoicesToSubmit = AdjusterResponse,
        InvoicesToSend = ReadyToSubmit,
        PendingInvoices = SuccessfullyDelivered,
        Rp = AdjusterResponse,
        Review = Drafts
    }
}
