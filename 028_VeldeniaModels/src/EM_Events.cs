/*
 * Holds one event record and tracks, separately for each delivery channel, whether it has been
 * processed. SetProcessed and GetProcessed map the Email channel to IsProcessed and the SMS
 * channel to IsProcessedBySMS.
 */
using System;

namespace Veldenia.Models
{
    public class EM_Events
    {
        public int ID { get; set; }
        public string Module { get; set; }
        public double ObjectID { get; set; }
        public DateTime EventDateTime { get; set; }
        public string EventType { get; set; }
        public string EventParameters { get; set; }
        public bool IsProcessed { get; set; }
        public bool IsProcessedBySMS { get; set; }

        /// <summary>
        /// Any DeliveryType other than Email or SMS falls through the switch and leaves both flags
        /// unchanged.
        /// </summary>
        public void SetProcessed(bool isProcessed, DeliveryType deliveryType)
        {
            switch (deliveryType)
            {
                case DeliveryType.Email:
                    IsProcessed = isProcessed;
                    break;
                case DeliveryType.SMS:
                    IsProcessedBySMS = isProcessed;
                    break;
            }
        }

        /// <summary>
        /// Returns false for any delivery type without a case, which matches SetProcessed ignoring
        /// such types.
        /// </summary>
        public bool GetProcessed(DeliveryType deliveryType)
        {
            var result = false;
            switch (deliveryType)
            {
                case DeliveryType.Email:
                    result = IsProcessed;
                    break;
                case DeliveryType.SMS:
                    result = IsProcessedBySMS;
                    break;
            }
            return result;
        }
    }
}
