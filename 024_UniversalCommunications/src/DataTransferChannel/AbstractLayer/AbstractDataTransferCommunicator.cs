/*
 * Base for data transfer communicators. It adds helpers that move a uint over a stream as its four
 * BitConverter bytes in the machine's byte order, so both ends must use the same order.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BaseCommunications.TCP.AbstractLayer;
using BaseInfrastructure.Log;

namespace UniversalCommunications.DataTransferChannel.AbstractLayer
{
    public abstract class AbstractDataTransferCommunicator : AbstractCommunicator
    {
        /// <summary>
        /// Registers the internetwork errors of the channel.
        /// </summary>
        public LogManager LogManager { get; set; }

        protected static void UIntToChannel(uint value, Stream stream)
        {
            var buffer = BitConverter.GetBytes(value);
            stream.Write(buffer, 0, buffer.Length);
        }

        protected static async Task UIntToChannelAsync(uint value, Stream stream)
        {
            var buffer = BitConverter.GetBytes(value);
            await stream.WriteAsync(buffer, 0, buffer.Length);
        }

        protected static uint UIntFromChannel(Stream stream)
        {
            var buffer = new byte[sizeof(uint)];
            // Stream.Read may return fewer bytes than requested, so the loop runs until all four
            // arrive; a zero count means the peer closed early.
            for (var read = 0; read < buffer.Length;)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                    throw new EndOfStreamException("The client id is not received");
                read += count;
            }

            return BitConverter.ToUInt32(buffer, 0);
        }
    }
}
