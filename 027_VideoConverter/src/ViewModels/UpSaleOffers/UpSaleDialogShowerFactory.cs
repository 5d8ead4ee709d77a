/*
 * Turns a pack name into a Packs value and wraps an UpSaleDialogViewModel for that pack in an
 * UpSaleDialogShower.
 */
using System;
using Monetization.Services;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    public class UpSaleDialogShowerFactory : INotifyDialogShowerFactory
    {
        private readonly IUpSaleOffersProvider _upSaleOffersProvider;
        public UpSaleDialogShowerFactory(IUpSaleOffersProvider upSaleOffersProvider)
        {
            _upSaleOffersProvider = upSaleOffersProvider;
        }

        public Common.DravotoDialogs.INotifyDialogShower CreateInstance(string packName)
        {
            Models.Packs.Packs pack;
            // TryParse is case-sensitive here, so "Gold" parses but "gold" throws. A numeric
            // string parses even when no member has that value, and GetOffers then fails on the
            // lookup.
            if (!Enum.TryParse(packName, out pack))
            {
                throw new ArgumentException("Unknown pack");
            }
            return new UpSaleDialogShower(new UpSaleDialogViewModel(pack, _upSaleOffersProvider));
        }
    }
}
