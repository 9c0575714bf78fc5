/*
 * UoServer communicator whose only addition to its base is a shared response-waiting constant.
 */
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    public class Communicator :  AbstractProcessCommunicator
    {
        public const int ResponseWaitingTime = 120000; // 2 min
    }
}
