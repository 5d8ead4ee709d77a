/*
 * Stores IPack instances and returns one by generic type or lists them all.
 */
using System.Collections.Generic;
using Monetization.Packs;

namespace Monetization.Services
{
    public interface IPackRegistry
    {
        void AddPack<T>(T pack) where T : IPack;

        IPack GetPack<T>() where T : IPack;

        IEnumerable<IPack> GetAll(); 
    }
}
