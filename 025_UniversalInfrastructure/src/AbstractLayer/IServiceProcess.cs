/*
 * Contract for service code to report liveness and errors: stamp a check time, record an
 * exception, or sleep while keeping that timestamp fresh. AbstractServiceProcess implements it.
 */
using System;
using UniversalInfrastructure.Communication;

namespace UniversalInfrastructure.AbstractLayer
{
    public interface IServiceProcess
    {
        bool IsActive { get; }
        int CheckpointInterval { get; }
        string Name { get; }
        ServiceManager ServiceManager { get; }

        void SetTimestamp(DateTime checkTime);
        void RegisterException(Exception exception, ServiceCommand.Actions? command = null);
        void SleepWithTimestamp(int millisecondsTimeout, int checkpointInterval = 0);
    }
}
