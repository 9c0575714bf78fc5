/*
 * Serializable mailbox command that forwards mohId, userId and password to
 * OhipAbstractMailboxCommand and adds a mailbox id and a document description.
 */
using System;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.OhipProcess.Model;

namespace UniversalInfrastructure.Communication.OhipProcess
{
    [Serializable]
    public class OhipMailboxDownloadCommand : OhipAbstractMailboxCommand
    {
        public int IdMailbox { get; }
        /// <summary>
        /// DocumentInfo keeps the EdtDocumentInfo reference as passed, so its settable properties
        /// can still change after construction.
        /// </summary>
        public EdtDocumentInfo DocumentInfo { get; }

        public OhipMailboxDownloadCommand(string mohId, string userId, string password, int idMailbox, EdtDocumentInfo documentInfo, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(mohId, userId, password, userName, connectionString, action)
        {
            IdMailbox = idMailbox;
            DocumentInfo = documentInfo;
        }
    }
}
