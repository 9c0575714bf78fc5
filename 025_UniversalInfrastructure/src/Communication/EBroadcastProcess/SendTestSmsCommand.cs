/*
 * Serializable process command carrying a test phone number and two account values, all fixed at
 * construction. It records a queued flag and response text through Response.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EBroadcastProcess
{
    [Serializable]
    public class SendTestSmsCommand : AbstractProcessCommand
    {
        public string TestPhoneNumber { get; }
        public string AccountKey { get; }
        public string AccountDedicatedNumber { get; }

        /// <summary>
        /// QueuedSuccessfully stays false and ResponseString stays null until Response runs.
        /// </summary>
        public bool QueuedSuccessfully { get; private set; }
        public string ResponseString { get; private set; }

        public SendTestSmsCommand(
            string testPhoneNumber,
            string accountKey,
            string accountDedicatedNumber,
            string userName,
            string connectionString,
            Actions action = Actions.none) :
            base(userName, connectionString, action)
        {
            TestPhoneNumber = testPhoneNumber;
            AccountKey = accountKey;
            AccountDedicatedNumber = accountDedicatedNumber;
        }

        /// <summary>
        /// Sets both results together; unlike SendSmsCommand, it records no message id.
        /// </summary>
        public void Response(bool successfully, string responseString)
        {
            QueuedSuccessfully = successfully;
            ResponseString = responseString;
        }
    }
}
