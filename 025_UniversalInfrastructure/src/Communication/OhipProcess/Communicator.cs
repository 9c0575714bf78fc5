/*
 * OHIP communicator with no members beyond AbstractProcessCommunicator.
 */
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    public class Communicator : AbstractProcessCommunicator
    {
    }
}
