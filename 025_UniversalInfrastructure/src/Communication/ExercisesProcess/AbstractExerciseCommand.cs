/*
 * Serializable base for the Exercise commands. It adds EntityId, ClmId and PhysiotecApiType, fixed
 * at construction, and a settable IsSuccess flag that starts false.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.ExercisesProcess
{
    [Serializable]
    public class AbstractExerciseCommand : AbstractProcessCommand
    {
        public string EntityId { get; }
        public string ClmId { get; }
        public int PhysiotecApiType { get; }
        public bool IsSuccess { get; set; }
        /// <summary>
        /// The constructor is protected, so outside code can create only the derived commands.
        /// </summary>
        protected AbstractExerciseCommand(string entityId, string clmId, int physiotecApiType, string userName, string connectionString, AbstractProcessCommand.Actions action = AbstractProcessCommand.Actions.none)
            : base(userName, connectionString, action)
        {
            EntityId = entityId;
            ClmId = clmId;
            PhysiotecApiType = physiotecApiType;
        }
    }
}
