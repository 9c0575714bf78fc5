using System;
using System.Collections.Generic;
using System.ComponentModel;
using CustomElements.Commands;

namespace CustomElements.CommandSet.AbstractLayer
{
    /// <summary>
    /// A keyed set of model commands. Handler methods return the error instead of throwing it.
    /// </summary>
    public abstract class AbstractCommandSet<TKey, TCommand> where TCommand : ModelCommand
    {
        private readonly Dictionary<TKey, DoWorkEventHandler> setHandlers = new Dictionary<TKey, DoWorkEventHandler>();

        public IDictionary<TKey, TCommand> Commands { get; }

        protected AbstractCommandSet(IDictionary<TKey, TCommand> commands)
        {
            Commands = commands ?? new Dictionary<TKey, TCommand>();
        }

        public TCommand this[TKey key] => Commands[key];

        /// <summary>Adds a handler beside the ones the command already has.</summary>
        public virtual Exception AddCommandHandler(TKey key, DoWorkEventHandler handler)
        {
            try
            {
                Commands[key].Executed += handler;
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>Replaces the handler set earlier through this method; handlers added with AddCommandHandler stay.</summary>
        public virtual Exception SetCommandHandler(TKey key, DoWorkEventHandler handler)
        {
            try
            {
                var command = Commands[key];
                if (setHandlers.TryGetValue(key, out var old))
                {
                    command.Executed -= old;
                }
                command.Executed += handler;
                setHandlers[key] = handler;
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
