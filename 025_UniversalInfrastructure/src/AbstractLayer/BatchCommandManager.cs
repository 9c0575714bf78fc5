/*
 * Hands out one channel's batched commands one at a time, in array order.
 */
namespace UniversalInfrastructure.AbstractLayer
{
    public class BatchCommandManager
    {
        public readonly AbstractProcessCommand[] Commands;
        public int ChannelId { get; }
        public int CurrentIndex { get; private set; }

        public BatchCommandManager(int channelId, AbstractProcessCommand[] commands)
        {
            ChannelId = channelId;
            Commands = commands;
        }

        public AbstractProcessCommand GetNextCommand()
        {
            // Each call advances CurrentIndex, so a 2-command batch returns both commands and then
            // null on every later call.
            if (CurrentIndex < Commands.Length) return Commands[CurrentIndex++];
            return null;
        }
    }
}
