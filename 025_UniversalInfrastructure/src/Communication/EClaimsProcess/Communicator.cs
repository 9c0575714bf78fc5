/*
 * Builds and recognises e-claim commands for the process communicator. CreateCommand and
 * CreateStopCommand both switch on the simple name of T and construct the matching one of six
 * concrete command types. A new command type therefore needs a case in each switch, or both
 * methods return null for it. IsEclaimsDescriptor checks a descriptor string against this
 * namespace.
 */
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.EClaimsProcess
{
    public class Communicator : AbstractProcessCommunicator
    {
        /// <summary>
        /// True for the descriptor of an e-claim command or of a batch of them.
        /// </summary>
        public static bool IsEclaimsDescriptor(string descriptor)
        {
            // Ordinal substring test with a trailing dot. A descriptor naming
            // UniversalInfrastructure.Communication.EClaimsProcess.RequestCommand matches, but a
            // namespace that only starts with the same text, such as EClaimsProcessOld, does not.
            // A null descriptor returns false.
            return descriptor != null && descriptor.Contains(typeof(RequestCommand).Namespace + ".");
        }

        public static T CreateCommand<T>(double invoiceId, string currentMessageId, string clientMachineName, string userName, string connectionString)
                                                                            where T : AbstractLayer.AbstractEClaimCommand
        {
            // Only the simple name is compared, so T = NullifyRequestCommand gives
            // "NullifyRequestCommand". The as T cast then yields null if T is a same-named
            // subclass from another namespace.
            var name = typeof(T).Name;
            switch (name)
            {
                case nameof(RequestCommand):
                    // The action argument is not passed, so every command built here gets the
                    // constructor default Actions.none. NullifyReason stays null on the nullify
                    // types.
                    return new RequestCommand(invoiceId, currentMessageId, clientMachineName, userName, connectionString) as T;
                case nameof(NullifyRequestCommand):
                    return new NullifyRequestCommand(invoiceId, currentMessageId, clientMachineName, userName, connectionString) as T;
                case nameof(PredeterminationRequestCommand):
                    return new PredeterminationRequestCommand(invoiceId, currentMessageId, clientMachineName, userName, connectionString) as T;
                case nameof(RestoreResponseCommand):
                    return new RestoreResponseCommand(invoiceId, currentMessageId, clientMachineName, userName, connectionString) as T;
                case nameof(RestorePredeterminationResponseCommand):
                    return new RestorePredeterminationResponseCommand(invoiceId, currentMessageId, clientMachineName, userName, connectionString) as T;
                case nameof(RestoreNullifyResponseCommand):
                    return new RestoreNullifyResponseCommand(invoiceId, currentMessageId, clientMachineName, userName, connectionString) as T;
                default:
                    // The abstract base or any other subclass falls through to null, not an
                    // exception.
                    return default;
            }
        }

        public static T CreateStopCommand<T>() where T : AbstractLayer.AbstractEClaimCommand
        {
            var name = typeof(T).Name;
            switch (name)
            {
                case nameof(RequestCommand):
                    // Stop commands carry only Actions.stopWaiting, with invoice 0 and empty
                    // strings for the message, machine, user and connection string.
                    return new RequestCommand(0, string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(NullifyRequestCommand):
                    return new NullifyRequestCommand(0, string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(PredeterminationRequestCommand):
                    return new PredeterminationRequestCommand(0, string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestoreResponseCommand):
                    return new RestoreResponseCommand(0, string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestorePredeterminationResponseCommand):
                    return new RestorePredeterminationResponseCommand(0, string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                case nameof(RestoreNullifyResponseCommand):
                    return new RestoreNullifyResponseCommand(0, string.Empty, string.Empty, string.Empty, string.Empty, AbstractProcessCommand.Actions.stopWaiting) as T;
                default:
                    return default;
            }
        }
    }
}
