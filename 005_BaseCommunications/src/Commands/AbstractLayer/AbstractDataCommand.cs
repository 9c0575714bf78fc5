/*
 * Adds a byte payload, fixed at construction, to the base command; the array reference is stored
 * as given.
 */
using System;

namespace BaseCommunications.Commands.AbstractLayer
{
    [Serializable]
    public abstract class AbstractDataCommand : AbstractCommand
    {
        public byte[] Data { get; }

        protected AbstractDataCommand(byte[] data)
        {
            Data = data;
        }

    }
}
