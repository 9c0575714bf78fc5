/*
 * Serializable command carrying a health number, a version code and fee service codes, all fixed
 * at construction, with no mailbox id.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class HcvValidateHealthCardOldCommand : AbstractOhipCommand
    {
        public string HealthNumber { get; }
        public string VersionCode { get; }
        /// <summary>
        /// The array reference is stored as passed, so later changes to the caller's array show
        /// through here.
        /// </summary>
        public string[] FeeServiceCodes { get; }

        public HcvValidateHealthCardOldCommand(string healthNumber, string versionCode, string[] feeServiceCodes, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            HealthNumber = healthNumber;
            VersionCode = versionCode;
            FeeServiceCodes = feeServiceCodes;
        }
    }
}
