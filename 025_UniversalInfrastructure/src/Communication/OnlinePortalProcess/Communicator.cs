/*
 * Recognises online-portal commands by namespace text in their descriptor.
 */
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OnlinePortalProcess
{
    public class Communicator : AbstractProcessCommunicator
    {
        /// <summary>
        /// With no trailing dot, any namespace starting with this text matches, and a null
        /// descriptor throws.
        /// </summary>
        public static bool IsOnlinePortalDescriptor(string descriptor) =>
                                            descriptor.Contains(typeof(GetClinicIdCommand).Namespace);
    }
}
