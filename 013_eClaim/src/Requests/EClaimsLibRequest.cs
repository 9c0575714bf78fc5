namespace eClaim.Requests
{
    #region Using Derectives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using eClaim.Resources;

    using UniversalInfrastructure.AbstractLayer;
    using UniversalInfrastructure.Communication.EClaimsProcess;
    #endregion


    /// <summary>
    /// The e claim requests.
    /// </summary>
    public static class EClaimsLibRequest
    {
        #region Public Methods and Operators

        /// <summary>
        /// The e claim request.
        /// </summary>
        /// <param name="invoiceId">
        /// The invoice id.
        /// </param>
        /// <param name="currentMessageId">
        /// The current message id.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<RequestCommand> EClaimRequest(double invoiceId, string currentMessageId)
        {
            // The task is created cold and does no work until Start below, so nothing is sent if
            // the method returns before that point. CommonData is read inside the lambda when the
            // task runs, not when this method is called, so a user or database switch in between
            // changes what is sent.
            var task = new Task<RequestCommand>(
                () => AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new RequestCommand(
                        invoiceId: invoiceId,
                        currentMessageId: currentMessageId,
                        clientMachineName: Environment.MachineName,
                        userName: CommonData.User.UserName,
                        connectionString: CommonData.SelectedDbDescription.ConnectionString,
                        action: RequestCommand.Actions.none),
                    CommonData.SelectedDbDescription.ServerMachineName, 48655));
            // Start schedules onto TaskScheduler.Current, which is the thread pool unless the
            // caller runs under a custom scheduler, so the blocking transport call stays off the
            // calling thread.
            task.Start();
            // Any exception thrown by the transport call or by reading CommonData is rethrown here
            // to the caller.
            await task;
            // The task has already completed at this point, so Result returns at once and does not
            // block.
            return task.Result;
        }

        /// <summary>
        /// The nullify e claim request.
        /// </summary>
        /// <param name="invoiceId">
        /// The invoice id.
        /// </param>
        /// <param name="currentMessageId">
        /// The current message id.
        /// </param>
        /// <param name="nullifyReason">
        /// The nullify reason.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<NullifyRequestCommand> NullifyEClaimRequest(
            double invoiceId,
            string currentMessageId,
            string nullifyReason = null)
        {
            // Same cold-task pattern as EClaimRequest. NullifyReason is set after construction, so
            // the default null reaches the command unchanged when no reason is given.
            var task = new Task<NullifyRequestCommand>(
                () => AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new NullifyRequestCommand(
                        invoiceId: invoiceId,
                        currentMessageId: currentMessageId,
                        clientMachineName: Environment.MachineName,
                        userName: CommonData.User.UserName,
                        connectionString: CommonData.SelectedDbDescription.ConnectionString,
                        action: RequestCommand.Actions.none){NullifyReason = nullifyReason},
                    CommonData.SelectedDbDescription.ServerMachineName, 48655));
            // Every request in this class goes to the selected database's server machine on port
            // 48655. Changing the port here alone would split this call from the others.
            task.Start();
            await task;
            return task.Result;
        }



        /// <summary>
        /// The predetermination e claim request.
        /// </summary>
        /// <param name="invoiceId">
        /// The invoice id.
        /// </param>
        /// <param name="currentMessageId">
        /// The current message id.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<PredeterminationRequestCommand> PredeterminationEClaimRequest(
            double invoiceId,
            string currentMessageId)
        {
            // Unlike the other commands, this constructor takes no action argument and its values
            // are positional. The order must follow the constructor's parameter order: invoice,
            // message, machine, user, connection.
            var task = new Task<PredeterminationRequestCommand>(
                () => AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new PredeterminationRequestCommand(
                        invoiceId,
                        currentMessageId,
                        Environment.MachineName,
                        CommonData.User.UserName,
                        CommonData.SelectedDbDescription.ConnectionString),
                    CommonData.SelectedDbDescription.ServerMachineName, 48655));
            // Starts the send on the scheduler's thread, as in EClaimRequest.
            task.Start();
            await task;
            return task.Result;
        }

        /// <summary>
        /// The e claim batch request.
        /// </summary>
        /// <param name="communicator">
        /// The communicator.
        /// </param>
        /// <param name="commands">
        /// The commands.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<BatchCommand<RequestCommand>> EClaimBatchRequest(
            Communicator communicator,
            IEnumerable<RequestCommand> commands)
        {
            // The batch goes through the supplied communicator instance rather than the static
            // sender the single requests use.
            var task = new Task<BatchCommand<RequestCommand>>(
                () =>
                    {
                        // The command sequence is enumerated by ToArray inside the task, on the
                        // worker thread. A lazy sequence is evaluated there, and a null sequence
                        // fails there and surfaces at the await.
                        var c = new BatchCommand<RequestCommand>(
                            commands.ToArray(),
                            CommonData.User.UserName,
                            CommonData.SelectedDbDescription.ConnectionString);
                        // The cast throws InvalidCastException when the communicator is not an
                        // AbstractProcessCommunicator. That exception, like one from a null
                        // communicator, is raised inside the task and rethrown at the await.
                        return ((AbstractProcessCommunicator)communicator).SendBatchToUniversalTransport(
                            c,
                            CommonData.SelectedDbDescription.ServerMachineName,
                            48655);
                    });
            // Nothing is enumerated or sent until this Start.
            task.Start();
            await task;
            return task.Result;
        }

        /// <summary>
        /// The e claim restore response.
        /// </summary>
        /// <param name="invoiceId">
        /// The invoice id.
        /// </param>
        /// <param name="currentMessageId">
        /// The current message id.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<RestoreResponseCommand> EClaimRestoreResponse(double invoiceId,string currentMessageId="")
        {
            // When currentMessageId is omitted, its default is passed to the command as is. Unlike
            // the batch, no user name or connection value is checked here; a null CommonData
            // member fails inside the task.
            var task = new Task<RestoreResponseCommand>(
                () => AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new RestoreResponseCommand(
                        invoiceId: invoiceId,
                        currentMessageId:currentMessageId,
                        clientMachineName: Environment.MachineName,
                        userName: CommonData.User.UserName,
                        connectionString: CommonData.SelectedDbDescription.ConnectionString,
                        action: RequestCommand.Actions.none),
                    CommonData.SelectedDbDescription.ServerMachineName, 48655));
            // Same start, await and Result sequence as the other requests.
            task.Start();
            await task;
            return task.Result;
        }

        /// <summary>
        /// The e claim restore nullify response.
        /// </summary>
        /// <param name="invoiceId">
        /// The invoice id.
        /// </param>
        /// <param name="currentMessageId">
        /// The current message id.
        /// </param>
        /// <param name="nullifyReason">
        /// The nullify reason.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<RestoreNullifyResponseCommand> EClaimRestoreNullifyResponse(
            double invoiceId,
            string currentMessageId,
            string nullifyReason = null)
        {
            // The nullifyReason parameter is accepted but not passed into this command, so the
            // call sends the same values whatever reason is given.
            var task = new Task<RestoreNullifyResponseCommand>(
                () => AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new RestoreNullifyResponseCommand(
                        invoiceId: invoiceId,
                        currentMessageId:currentMessageId,
                        clientMachineName: Environment.MachineName,
                        userName: CommonData.User.UserName,
                        connectionString: CommonData.SelectedDbDescription.ConnectionString,
                        action: RequestCommand.Actions.none),
                    CommonData.SelectedDbDescription.ServerMachineName, 48655));
            // Same start, await and Result sequence as the other requests.
            task.Start();
            await task;
            return task.Result;
        }



        /// <summary>
        /// The e claim restore predetermination response.
        /// </summary>
        /// <param name="invoiceId">
        /// The invoice id.
        /// </param>
        /// <param name="currentMessageId">
        /// The current message id.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task`1"/>.
        /// </returns>
        public static async Task<RestorePredeterminationResponseCommand> EClaimRestorePredeterminationResponse(double invoiceId,string currentMessageId="")
        {
            // When currentMessageId is omitted, its default is passed through unchanged, as in
            // EClaimRestoreResponse.
            var task = new Task<RestorePredeterminationResponseCommand>(
                () => AbstractProcessCommunicator.SendCommandToUniversalTransport(
                    new RestorePredeterminationResponseCommand(
                        invoiceId: invoiceId,
                        currentMessageId: currentMessageId,
                        clientMachineName: Environment.MachineName,
                        userName: CommonData.User.UserName,
                        connectionString: CommonData.SelectedDbDescription.ConnectionString,
                        action: RequestCommand.Actions.none),
                    CommonData.SelectedDbDescription.ServerMachineName, 48655));
            // Same start, await and Result sequence as the other requests.
            task.Start();
            await task;
            return task.Result;
        }
        #endregion
    }
}
