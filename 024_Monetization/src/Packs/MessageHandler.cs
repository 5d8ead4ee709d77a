/*
 * Turns pack sale messages into state machine triggers. The delegate from GetEventHandler looks
 * each message type up in the mapping and fires the matching trigger, passing the message's
 * parameters along unchanged.
 */
using System;
using System.Collections.Generic;
using Monetization.Services;

namespace Monetization.Packs
{
    internal class MessageHandler
    {
        private readonly Dictionary<PackSaleMessage, InfinitePackStateMachineTrigger> _mapping;
        private readonly IInfinitePackStateMachine _sm;

        public MessageHandler(Dictionary<PackSaleMessage, InfinitePackStateMachineTrigger> mapping,
            IInfinitePackStateMachine sm)
        {
            _mapping = mapping;
            _sm = sm;
        }

        public EventHandler<PackSaleMessageArgs> GetEventHandler()
        {
            // The mapping is read on each call rather than captured once, so later changes to the
            // dictionary passed in still take effect.
            return (sender, args) =>
            {
                // Message types missing from the mapping are ignored, so they never reach the
                // state machine.
                if (_mapping.ContainsKey(args.MessageType))
                {
                    var trigger = _mapping[args.MessageType];

                    _sm.Fire(trigger, args.Parameters);
                }
            };
        }
    }
}
