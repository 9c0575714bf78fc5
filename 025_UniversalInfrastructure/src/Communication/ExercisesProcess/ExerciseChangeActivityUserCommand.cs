/*
 * Serializable exercise command that adds a settable UserId and an ActivityNew flag to the shared
 * values.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseChangeActivityUserCommand : AbstractExerciseCommand
    {
        public string UserId { get; set; }
        /// <summary>
        /// The constructor sets neither, so UserId starts null and ActivityNew starts false.
        /// </summary>
        public bool ActivityNew { get; set; }

        public ExerciseChangeActivityUserCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
