using System;
using Common.Models.Packs;

namespace VideoConverter.Services
{
    /// <summary>
    /// The factories of the packs the Help menu and the dialogs install: each call gives the pack its function makes, a new one for the start's.
    /// </summary>
    public class PackFactoriesProvider : IPackFactoriesProvider
    {
        public PackFactoriesProvider(Func<IPack> createRemoveBrandingPack, Func<IPack> createSuperSpeedPack)
        {
            RemoveBrandingPackFactory = new PackFactory(createRemoveBrandingPack);
            SuperSpeedPackFactory = new PackFactory(createSuperSpeedPack);
        }

        public IPackFactory RemoveBrandingPackFactory { get; }

        public IPackFactory SuperSpeedPackFactory { get; }

        public class PackFactory : IPackFactory
        {
            private readonly Func<IPack> _createPack;

            public PackFactory(Func<IPack> createPack)
            {
                _createPack = createPack;
            }

            public IPack CreatePack()
            {
                return _createPack();
            }
        }
    }
}
