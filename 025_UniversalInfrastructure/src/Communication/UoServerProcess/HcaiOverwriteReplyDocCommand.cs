/*
 * UoServer HCAI command for one document whose outcome IsLoginException reads. It is true only
 * when ExceptionMessage is null or empty and Result is null, so an exception message or any Result
 * array, even an empty one, makes it false. A null command throws.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UoServerProcess
{
    [Serializable]
    public class HcaiOverwriteReplyDocCommand : AbstractUoServerCommand
    {
        public long OcfId { get; }
        public string OcfType { get; }
        public string ComputerName { get; }

        /// <summary>
        /// No exception and no HCAI answer: the service could not log in to HCAI for this document.
        /// </summary>
        public static bool IsLoginException(HcaiOverwriteReplyDocCommand command) => string.IsNullOrEmpty(command.ExceptionMessage) && command.Result == null;


        public HcaiOverwriteReplyDocCommand(long ocfId, string ocfType, string computerName,
                                          string userName, string connectionString, Actions action = Actions.none)
                                        : base(userName, connectionString, action)
        {
            // IsNeedHcaiClient keeps the base default true.
            IsHcai = true;

            OcfId = ocfId;
            OcfType = ocfType;
            ComputerName = computerName;
        }
    }
}
