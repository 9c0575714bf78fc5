/*
 * Serializable exercise command adding a settable DbName to the shared values; unlike the other
 * exercise commands, it has no Result property.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseGetProgramsCommand : AbstractExerciseCommand
    {
        /// <summary>
        /// DbName is not passed to the constructor and starts null.
        /// </summary>
        public string DbName { get; set; }

        public ExerciseGetProgramsCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
