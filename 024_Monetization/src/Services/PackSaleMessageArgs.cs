/*
 * Event data pairing a pack-sale message kind with its parameter values.
 */
using System;

namespace Monetization.Services
{
    public class PackSaleMessageArgs : EventArgs
    {
        public PackSaleMessage MessageType { get; }
        public object[] Parameters { get; }

        public PackSaleMessageArgs( PackSaleMessage messageType, object[] parameters )
        {
            MessageType = messageType;
            Parameters = parameters;
        }
    }
}
