/*
 * Gives HcaiStatus values display names and defines three shared status sets. WorkStatuses is the
 * union of the Drafts, ReadyToSubmit, SubmissionFailed, SuccessfullyDelivered and AdjusterResponse
 * lists in HcaiQueueHelper.GetStatuses. WorkSyncStatuses and DocStatuses each hold the six
 * statuses of the last two of those queues.
 */
namespace Pelterel.HcaiPms.Client.Enums
{
    public static class HcaiStatusHelper
    {
        /// <summary>
        /// Only some multi-word statuses get spaced names, for example HcaiCompliant gives "HCAI
        /// Compliant". The rest fall back to the member name, so Pending gives "Pending" and
        /// ApprovedAsAmended gives "ApprovedAsAmended".
        /// </summary>
        public static string ToName(this HcaiStatus status)
        {
            switch (status)
            {
                case HcaiStatus.HcaiCompliant:          return "HCAI Compliant";
                case HcaiStatus.DeliveryFailed:         return "Delivery Failed";
                case HcaiStatus.InformationError:       return "Information Error";
                case HcaiStatus.SuccessfullyDelivered:  return "Successfully Delivered";
                case HcaiStatus.WithdrawRequested:      return "Withdraw Requested";
                case HcaiStatus.WithdrawRequestFailed:  return "Withdraw Request Failed";
                case HcaiStatus.WithdrawGranted:        return "Withdraw Granted";
                case HcaiStatus.WithdrawDenied:         return "Withdraw Denied";
                case HcaiStatus.NotApproved:            return "Not Approved";
                case HcaiStatus.PartiallyApproved:      return "Partially Approved";
                case HcaiStatus.DeemedApproved:         return "Deemed Approved";
                default:                                return status.ToString();
            }
        }

        /// <summary>
        /// Submitted and the withdraw statuses are left out, matching the None queue in
        /// HcaiQueueHelper.
        /// </summary>
        public static HcaiStatus[] WorkStatuses = new[]
        {
            HcaiStatus.Draft,
            HcaiStatus.Created,

            HcaiStatus.HcaiCompliant,
            HcaiStatus.DeliveryFailed,
            HcaiStatus.InformationError,
            HcaiStatus.SuccessfullyDelivered,
            HcaiStatus.Pending,
                        
            HcaiStatus.NotApproved,
            HcaiStatus.PartiallyApproved,
            HcaiStatus.Approved,
            HcaiStatus.DeemedApproved
        };

        /// <summary>
        /// Holds the same members in the same order as DocStatuses, but the two are separate
        /// arrays.
        /// </summary>
        public static HcaiStatus[] WorkSyncStatuses = new[]
        {
            HcaiStatus.SuccessfullyDelivered,
            HcaiStatus.Pending,

            HcaiStatus.NotApproved,
            HcaiStatus.PartiallyApproved,
            HcaiStatus.Approved,
            HcaiStatus.DeemedApproved
        };

        public static HcaiStatus[] DocStatuses = new[]
        {
            HcaiStatus.SuccessfullyDelivered,
            HcaiStatus.Pending,

            HcaiStatus.NotApproved,
            HcaiStatus.PartiallyApproved,
            HcaiStatus.Approved,
            HcaiStatus.DeemedApproved
        };

    }
}
