/*
 * Base for updater commands; it adds no members, and IsUpdaterDescriptor reads its namespace.
 */
using System;
using UniversalInfrastructure.AbstractLayer;

namespace UniversalInfrastructure.Communication.UpdateProcess
{
    [Serializable]
    public class AbstractUpdaterCommand : AbstractProcessCommand
    {
        protected AbstractUpdaterCommand(string userName, string connectionString, Actions action = Actions.none) 
        : base(userName, connectionString, action)
        {
        }
    }
}
