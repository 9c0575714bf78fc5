/*
 * Wraps an array of commands of one type so that they travel as a single command, with the user
 * name, connection string and action held on the wrapper.
 */
using System;

namespace UniversalInfrastructure.AbstractLayer
{
    [Serializable]
    public class BatchCommand<T> : AbstractProcessCommand where T : AbstractProcessCommand
    {
        public T[] Commands { get; }

        public BatchCommand(T[] commands, string userName, string connectionString, Actions action = Actions.none)
           : base(userName, connectionString, action)
        {
            Commands = commands;
        }
    }
}
