/*
 * Serializable exercise command with a ClientId in and a Result byte array out.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseGetClientCommand : AbstractExerciseCommand
    {
        /// <summary>
        /// Both start null, because the constructor only forwards the shared values.
        /// </summary>
        public string ClientId { get; set; }
        public byte[] Result { get; set; }

        public ExerciseGetClientCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
