/*
 * Serializable exercise command that takes a ClientId and exposes a Result byte array.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseGetProgram4ClientCommand : AbstractExerciseCommand
    {
        /// <summary>
        /// ClientId is not a constructor parameter, so it starts null and is set by assignment, as
        /// is Result.
        /// </summary>
        public string ClientId { get; set; }
        public byte[] Result { get; set; }

        public ExerciseGetProgram4ClientCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
