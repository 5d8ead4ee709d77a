/*
 * Stores packs in a dictionary keyed by their type.
 */
using System;
using System.Collections.Generic;
using Monetization.Packs;

namespace Monetization.Services
{
    public class PackRegistry : IPackRegistry
    {
        public void AddPack<T>( T pack ) where T : IPack
        {
            // The key is the compile-time T, not the runtime type, so AddPack<IPack>(x) files x
            // under IPack. Adding the same T twice throws ArgumentException.
            _packs.Add( typeof(T), pack );
        }

        public IPack GetPack<T>() where T : IPack
        {
            // Throws KeyNotFoundException if no pack was added for T.
            return _packs[ typeof(T) ];
        }

        public IEnumerable<IPack> GetAll()
        {
            return _packs.Values;
        }

        private readonly IDictionary<Type, IPack> _packs = new Dictionary<Type, IPack>();
    }
}
