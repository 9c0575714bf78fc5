/*
 * Serializable command carrying a mailbox id, a health number, a version code and fee service
 * codes, all fixed at construction.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class HcvValidateHealthCardCommand : AbstractOhipCommand
    {
        public int IdMailbox { get; }

        public string HealthNumber { get; }
        public string VersionCode { get; }
        public string[] FeeServiceCodes { get; }

        /// <summary>
        /// The mailboxId argument is stored as IdMailbox, and the feeServiceCodes array reference
        /// is kept as passed. The mailbox id is the only difference from
        /// HcvValidateHealthCardOldCommand.
        /// </summary>
        public HcvValidateHealthCardCommand(int mailboxId, string healthNumber, string versionCode, string[] feeServiceCodes, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            IdMailbox = mailboxId;
            HealthNumber = healthNumber;
            VersionCode = versionCode;
            FeeServiceCodes = feeServiceCodes;
        }
    }
}
