/*
 * Serializable exercise command that takes a ProgramId and exposes a Result byte array.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseGetProgramDetailsCommand : AbstractExerciseCommand
    {
        /// <summary>
        /// The constructor sets neither, so ProgramId and Result both start null.
        /// </summary>
        public string ProgramId { get; set; }
        public byte[] Result { get; set; }

        public ExerciseGetProgramDetailsCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
