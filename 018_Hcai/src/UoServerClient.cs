/*
 * Sends typed commands to the Hcai server process over the universal transport and turns the
 * replies into results or error text. Each method builds a command that carries the current user
 * name and the selected database's SQL connection string. It sends the command to the server
 * machine named in that database description on port 48655 with a 30 * 1000 wait limit, and then
 * reads the command object that comes back. A channel error is copied into ExceptionMessage, so
 * one empty-string check covers both transport and server failures. On success a method returns a
 * flag or a byte array deserialized into the expected model. On failure it returns an ErrorResult
 * description or false.
 */
using Pelterel.HcaiPms.Client.Models;
using Pelterel.HcaiPms.Client.Models.Uo;
using BaseCommunications.TCP.AbstractLayer;
using System;
using UniversalInfrastructure.Communication.UoServerProcess;

namespace Hcai
{
    public static class UoServerClient
    {
        /// <summary>
        /// 30 * 1000 = 30000, passed as the response wait limit on every send.
        /// </summary>
        private const int ResponseWaitingTime = 30*1000;
        /// <summary>
        /// Port on the server machine that every command in this class is sent to.
        /// </summary>
        private const int ServerMachinePort = 48655;
		/// <summary>
		/// Returns true only when the reply has neither a channel error nor an exception message.
		/// </summary>
		public static bool TestPing()
        {
            // The command is built before the try block, so an exception while reading CommonData
            // here reaches the caller instead of returning false.
            var c = new HcaiTestCommand(Resources.CommonData.User.UserName, Resources.CommonData.SelectedDbDescription.SqlConnectionString);
            try
            {
                // The transport returns the reply as a command of the same type, and that reply
                // replaces the request object.
                c =
                    UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport
                        <HcaiTestCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName,
                            ServerMachinePort, ResponseWaitingTime);

                if (c.ChannelError != null)
                {
                    // Copying the channel error lets the single ExceptionMessage test below decide
                    // success for both kinds of failure.
                    c.ExceptionMessage = c.ChannelError.Message;
                }

                return (String.IsNullOrEmpty(c.ExceptionMessage));
            }
            catch (Exception)
            {
				// Any exception raised during the send counts as a failed ping.
				return false;
            }
        }
	    /// <summary>
	    /// Returns the deserialized facilities model on success, or a FacilitiesResultModel whose
	    /// Error holds the message on failure. As in TestPing, the command is built outside the
	    /// try.
	    /// </summary>
	    public static FacilitiesResultModel GetFacilities()
		{
			var c = new HcaiGetFacilitiesCommand(Resources.CommonData.User.UserName, Resources.CommonData.SelectedDbDescription.SqlConnectionString);
			try
			{
				c = UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport<HcaiGetFacilitiesCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName, ServerMachinePort, ResponseWaitingTime);
				if (c.ChannelError != null)
				{
					c.ExceptionMessage = c.ChannelError.Message;
				}
				if (string.IsNullOrEmpty(c.ExceptionMessage))
				{
					// A null Result, or bytes that deserialize to another type, give null rather
					// than an error model, so callers need to check for null as well as Error.
					return c.Result != null ? AbstractCommunicator.ObjectFromByteArray(c.Result) as FacilitiesResultModel : null;
				}
				return new FacilitiesResultModel {Error = new ErrorResult { ExceptionDescription = c.ExceptionMessage } };
			}
			catch (Exception exp)
			{
				// Exceptions raised inside the try, including during deserialization, are returned
				// as an error model instead of being thrown.
				return new FacilitiesResultModel { Error = new ErrorResult() { ExceptionDescription = exp.Message } };
			}
		}
	    /// <summary>
	    /// Asks the server whether a document with this HCAI number and OCF type exists. False
	    /// comes back both when the document is absent and when the check fails. Callers tell the
	    /// two apart by whether error was set.
	    /// </summary>
	    public static bool DocumentExistOnHcai(string hcaiDocumentNumber, string ocfType, out string error)
        {
            // Set first so that the out parameter is empty on the success path.
            error = string.Empty;

            try
            {
                // The command is built inside the try, so failures while reading CommonData are
                // also reported through error.
                var c = new HcaiDocumentExistOnHcaiCommand(hcaiDocumentNumber, ocfType, Resources.CommonData.User.UserName, Resources.CommonData.SelectedDbDescription.SqlConnectionString);
                c =
                    UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport
                        <HcaiDocumentExistOnHcaiCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName,
                            ServerMachinePort, ResponseWaitingTime);

                if (c.ChannelError != null)
                {
                    c.ExceptionMessage = c.ChannelError.Message;
                }

                if (String.IsNullOrEmpty(c.ExceptionMessage))
                {
                    // Exists is read from the returned command itself; this call does not use a
                    // byte-array result.
                    return c.Exists;
                }
                else
                {
                    // Non-empty here, because the check above failed.
                    error = c.ExceptionMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

        }
	    /// <summary>
	    /// Sends a status change for one OCF, together with the lock flag, timestamp, HCAI number
	    /// and this machine's name. Returns the server's StatusResponceOcf.
	    /// </summary>
	    public static StatusResponceOcf SetStatus(long ocfId, string sOcfType, int newStatus, bool lockStatus, DateTime timestamp, string hcaiNumber)
        {
            try
            {
                // The command is built inside the try, so any exception here also becomes an error
                // model.
                var c =
                    new HcaiChangeStatusCommand(ocfId, sOcfType, newStatus, lockStatus, timestamp, hcaiNumber,
                                                Environment.MachineName, Resources.CommonData.User.UserName,
                                                Resources.CommonData.SelectedDbDescription.SqlConnectionString);

                c =
                    UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport
                        <HcaiChangeStatusCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName,
                            ServerMachinePort, ResponseWaitingTime);

                if (c.ChannelError != null)
                {
                    c.ExceptionMessage = c.ChannelError.Message;
                }

                if (String.IsNullOrEmpty(c.ExceptionMessage))
                {
                    // A missing Result, or one that deserializes to another type, yields null, not
                    // an error.
                    return c.Result != null ? AbstractCommunicator.ObjectFromByteArray(c.Result) as StatusResponceOcf : null;
                }
                else
                {
                    // A server or channel message is wrapped as the ExceptionDescription of a new
                    // StatusResponceOcf.
                    return
                        new StatusResponceOcf()
                            {
                                Error = new Pelterel.HcaiPms.Client.Models.ErrorResult()
                                            {
                                                ExceptionDescription = c.ExceptionMessage
                                            }
                            };
                }
            }
            catch (Exception exp)
            {
                return new StatusResponceOcf() { Error = new Pelterel.HcaiPms.Client.Models.ErrorResult() { ExceptionDescription = exp.Message } };
            }
        }
        /// <summary>
        /// Sends only the lock flag for one OCF. It follows the same send and error path as
        /// SetStatus and returns the same model type.
        /// </summary>
        public static StatusResponceOcf SetLockStatus(long ocfId, string sOcfType, bool lockStatus)
        {
            try
            {
                var c =
                    new HcaiLockStatusCommand(ocfId, sOcfType, lockStatus, 
                                                Environment.MachineName, Resources.CommonData.User.UserName,
                                                Resources.CommonData.SelectedDbDescription.SqlConnectionString);
                c =
                    UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport
                        <HcaiLockStatusCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName,
                                                ServerMachinePort, ResponseWaitingTime);

                if (c.ChannelError != null)
                {
                    c.ExceptionMessage = c.ChannelError.Message;
                }

                if (String.IsNullOrEmpty(c.ExceptionMessage))
                {
                    // A null return means no error was reported but no StatusResponceOcf could be
                    // read.
                    return c.Result != null ? AbstractCommunicator.ObjectFromByteArray(c.Result) as StatusResponceOcf : null;
                }
                else
                {
                    return
                        new StatusResponceOcf()
                        {
                            Error = new Pelterel.HcaiPms.Client.Models.ErrorResult()
                            {
                                ExceptionDescription = c.ExceptionMessage
                            }
                        };
                }
            }
            catch (Exception exp)
            {
                return new StatusResponceOcf() { Error = new Pelterel.HcaiPms.Client.Models.ErrorResult() { ExceptionDescription = exp.Message } };
            }
        }
        /// <summary>
        /// Sends a withdrawal request for the OCF identified by ocfId, type and HCAI document
        /// number, along with this machine's name. Returns an OCFMapReturnType.
        /// </summary>
        public static OCFMapReturnType WithdrawDocumentCommand(long ocfId, string sOcfType, string hcaiDocumentNumber)
        {
            try
            {
                var c = new HcaiHcaiWithdrawDocumentCommand(ocfId, sOcfType, hcaiDocumentNumber, Environment.MachineName, Resources.CommonData.User.UserName,
                                                Resources.CommonData.SelectedDbDescription.SqlConnectionString);

                c =
                    UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport
                        <HcaiHcaiWithdrawDocumentCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName,
                                                ServerMachinePort, ResponseWaitingTime);

                if (c.ChannelError != null)
                {
                    c.ExceptionMessage = c.ChannelError.Message;
                }

                if (String.IsNullOrEmpty(c.ExceptionMessage))
                {
                    // Null here means the server reported no error but the payload was absent or
                    // of another type.
                    return c.Result != null ? AbstractCommunicator.ObjectFromByteArray(c.Result) as OCFMapReturnType : null;
                }
                else
                {
                    return
                        new OCFMapReturnType
                        {
                            Error = new Pelterel.HcaiPms.Client.Models.ErrorResult()
                            {
                                ExceptionDescription = c.ExceptionMessage
                            }
                        };
                }
            }
            catch (Exception exp)
            {
                // Exceptions inside the try are reported through Error.ExceptionDescription
                // instead of being rethrown.
                return new OCFMapReturnType { Error = new Pelterel.HcaiPms.Client.Models.ErrorResult() { ExceptionDescription = exp.Message } };
            }
        }
        /// <summary>
        /// Sends the archive flag for one OCF exactly as given, and returns an OCFMapReturnType
        /// built by the same success and error rules as WithdrawDocumentCommand.
        /// </summary>
        public static OCFMapReturnType ArchiveDocumentCommand(long ocfId, string sOcfType, bool archive)
        {
            try
            {
                var c = new HcaiArchiveDocumentCommand(ocfId, sOcfType, archive, Environment.MachineName,
                                                    Resources.CommonData.User.UserName,
                                                    Resources.CommonData.SelectedDbDescription.SqlConnectionString);

                c =
                    UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.SendCommandToUniversalTransport
                        <HcaiArchiveDocumentCommand>(c, Resources.CommonData.SelectedDbDescription.ServerMachineName,
                            ServerMachinePort, ResponseWaitingTime);

                if (c.ChannelError != null)
                {
                    c.ExceptionMessage = c.ChannelError.Message;
                }

                if (String.IsNullOrEmpty(c.ExceptionMessage))
                {
                    // Success with no readable OCFMapReturnType payload yields null.
                    return c.Result != null ? AbstractCommunicator.ObjectFromByteArray(c.Result) as OCFMapReturnType : null;
                }
                else
                {
                    return
                        new OCFMapReturnType
                        {
                            Error = new Pelterel.HcaiPms.Client.Models.ErrorResult()
                            {
                                ExceptionDescription = c.ExceptionMessage
                            }
                        };
                }
            }
            catch (Exception exp)
            {
                // Any exception during construction, sending or deserialization ends up as an
                // error model here.
                return new OCFMapReturnType { Error = new Pelterel.HcaiPms.Client.Models.ErrorResult() { ExceptionDescription = exp.Message } };
            }
        }

    }
}
