/*
 * Maps queues to display names and to the HcaiStatus values each holds, and maps statuses back to
 * queues. GetStatuses is the only table. GetQueue scans every HcaiQueue value in numeric order, so
 * None comes first, and returns the first queue whose list contains the status. A status found in
 * no list falls back to default(HcaiQueue), which is None.
 */
using System;
using System.Linq;

namespace Pelterel.HcaiPms.Client.Enums
{
    public static class HcaiQueueHelper
    {
        /// <summary>
        /// Aliases resolve through their shared number, so HcaiQueue.Rs gives "Ready To Submit". A
        /// number outside 0 to 5 gives an empty string.
        /// </summary>
        public static string ToName(this HcaiQueue queue)
        {
            switch (queue)
            {
                case HcaiQueue.Drafts:                return "Drafts";
                case HcaiQueue.ReadyToSubmit:         return "Ready To Submit";
                case HcaiQueue.SubmissionFailed:      return "Submission Failed";
                case HcaiQueue.SuccessfullyDelivered: return "Successfully Delivered";
                case HcaiQueue.AdjusterResponse:      return "Adjudicated";
                case HcaiQueue.None:                  return "None";
                default:                              return string.Empty;
            }
        }

        /// <summary>
        /// Example: Pending is only in the SuccessfullyDelivered list, so it gives that queue.
        /// Submitted is listed under None and gives None, the same result as Documentended, which
        /// is in no list.
        /// </summary>
        public static HcaiQueue GetQueue(this HcaiStatus status)
        {
            return (from q in ((HcaiQueue[])Enum.GetValues(typeof(HcaiQueue)))
                    where GetStatuses(q).Any(s => s == status)
                    select q).FirstOrDefault();
        }

        public static HcaiStatus[] GetStatuses(this HcaiQueue queue)
        {
            switch (queue)
            {
                case HcaiQueue.Drafts: return new[] {

                      HcaiStatus.Draft,
                      HcaiStatus.Created
                };

                case HcaiQueue.ReadyToSubmit: return new[] {

                      HcaiStatus.HcaiCompliant
                };

                case HcaiQueue.SubmissionFailed:  return new[] {

                      HcaiStatus.DeliveryFailed,
                      HcaiStatus.InformationError
                };
                case HcaiQueue.SuccessfullyDelivered: return new[] {

                      HcaiStatus.SuccessfullyDelivered,
                      HcaiStatus.Pending
                };
                case HcaiQueue.AdjusterResponse: return new[] {

                      HcaiStatus.NotApproved,
                      HcaiStatus.PartiallyApproved,
                      HcaiStatus.Approved,
                      HcaiStatus.DeemedApproved
                };

                // Submitted and the withdraw statuses are listed here, so GetQueue places them in
                // no working queue.
                case HcaiQueue.None: return new[] {

                    HcaiStatus.Submitted,

                    HcaiStatus.WithdrawRequested,
                    HcaiStatus.WithdrawRequestFailed,
                    HcaiStatus.WithdrawDenied,
                    HcaiStatus.WithdrawGranted,
                };
            }
            // Reached only for numbers outside 0 to 5, since every named queue returns above.
            return new HcaiStatus[0];
        }
    }
}
