/*
 * Serializable holder of a user's profile fields with no ClientId; all six constructor arguments
 * go to AbstractExerciseCommand unchanged, action falls back to Actions.none, and the profile
 * properties are filled in afterwards.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class ExerciseModifyUserCommand : AbstractExerciseCommand
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Locale { get; set; }
        public string Email { get; set; }

        public ExerciseModifyUserCommand(
            string entityId,
            string clmId,
            int physiotecApiType,
            string userName,
            string connectionString,
            AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(entityId, clmId, physiotecApiType, userName, connectionString, action) { }
    }
}
