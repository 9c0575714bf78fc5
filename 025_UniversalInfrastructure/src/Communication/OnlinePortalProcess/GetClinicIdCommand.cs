/*
 * Online-portal command holding a clinic id that only SetClinicId can change.
 */
using System;

namespace UniversalInfrastructure.Communication.OnlinePortalProcess
{
    [Serializable]
    public class GetClinicIdCommand: AbstractLayer.AbstractProcessCommand
    {
        public string ClinicId { get; private set; }

        public GetClinicIdCommand(string userName, string connectionString, Actions action = Actions.none)
        : base(userName, connectionString, action)
        {
        }

        /// <summary>
        /// ClinicId has a private setter, so this is the only way to fill it; it is null before the
        /// call.
        /// </summary>
        public void SetClinicId(string clinicId)
        {
            ClinicId = clinicId;
        }
    }
}
