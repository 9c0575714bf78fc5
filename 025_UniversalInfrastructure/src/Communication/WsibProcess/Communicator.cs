/*
 * Builds stop commands for the WSIB process by switching on the simple name of T. Here
 * nameof(RequestCommand) is the WSIB RequestCommand, not the e-claim one. Unlike the e-claim
 * communicator, it has no CreateCommand and no descriptor test.
 */
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.WsibProcess
{
    public class Communicator : AbstractProcessCommunicator
    {
        public static T CreateStopCommand<T>()
            where T : AbstractLayer.AbstractWsibCommand
        {
            var name = typeof(T).Name;
            switch (name)
            {
                case nameof(RequestCommand):
                    // Each stop command gets Actions.stopWaiting, with 0 for any invoice id and
                    // empty strings for every text argument.
                    return new RequestCommand(0,string.Empty,string.Empty,string.Empty,AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(PollRequestCommand):
                    return new PollRequestCommand(string.Empty,string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestorePaymentAdviceCommand):
                    return new RestorePaymentAdviceCommand(string.Empty,string.Empty,string.Empty,string.Empty,AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestoreAdjudicationResponseCommand):
                    return new RestoreAdjudicationResponseCommand(string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestoreAcknowledgmentResponseCommand):
                    return new RestoreAcknowledgmentResponseCommand(0,string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestoreCancelAcknowledgmentResponseCommand):
                    return new RestoreCancelAcknowledgmentResponseCommand(0,string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                default:
                    // VoidRequestCommand and the abstract base have no case, so asking for either
                    // returns null rather than throwing.
                    return default;
            }
        }
    }
}
