/*
 * Serializable exercise command whose constructor only forwards the shared values to
 * AbstractExerciseCommand.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseAddProgramCommand : AbstractExerciseCommand
    {
        /// <summary>
        /// UserId, ClientId, ProgramName and ProgramId are not constructor parameters; they start
        /// null and are assigned after construction.
        /// </summary>
        public string UserId { get; set; }
        public string ClientId { get; set; }
        public string ProgramName { get; set; }
        public string ProgramId { get; set; }

        public ExerciseAddProgramCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
