/*
 * Declares the contracts for a pack and its license. A pack activates with a key, reports whether
 * it is installed, exposes its license and raises Activated with itself; DOT graph export is
 * declared here too.
 */
using System;

namespace Monetization.Packs
{
    public interface ILicense
    {
        bool IsKeyValid();
        bool IsKeyExpired();
        bool IsKeyBlacklisted();
        bool IsKeyActivatedOnAnotherPC();
        string Key { get; }
        bool CanBeUsedOnThisPc { get; }
    }

    public interface IDotGraphExportable
    {
        string ExportToDotGraph();
    }

    public interface IPackFactory
    {
        IPack CreateInstance();
    }

    public interface IPack
    {
        void Activate(string key);
        bool IsInstalled { get; }
        ILicense GetLicense();
        event Action<IPack> Activated;
    }
}
