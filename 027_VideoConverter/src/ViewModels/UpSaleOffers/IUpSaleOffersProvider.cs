using System.Collections.Generic;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    /// <summary>
    /// The packs offered after a pack is activated.
    /// </summary>
    public interface IUpSaleOffersProvider
    {
        IEnumerable<UpSaleOffer> GetOffers(Models.Packs.Packs current);
    }
}
