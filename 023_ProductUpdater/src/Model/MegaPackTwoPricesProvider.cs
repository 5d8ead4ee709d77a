/*
 * Gives the one-year and unlimited prices for the pack. The provider behind them is built on first
 * use from remotely fetched prices for the current country, with fixed fallback defaults, and each
 * price is cached after its first read.
 */
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;
using Common.Tools;

namespace ProductUpdater.Model
{
	public class MegaPackTwoPricesProvider : IPackTwoPricesProvider, IUnlimitedPriceProvider, IOneYearPriceProvider
	{
		private readonly IRemotePricesGetter _remotePricesGetter;
		private IPackTwoPricesProvider _megaPackPricesProvider;
		private IPackTwoPricesProvider MegaPackPricesProvider
		{
			get
			{
				// If fetching or building fails, the field stays null and the next call tries
				// again.
				if (_megaPackPricesProvider != null) return _megaPackPricesProvider;
				var priceExtractor = new LegacyPriceExtractor(_remotePricesGetter.GetPrices(),
					GeoIpDataGetter.Instance.CurrentCountry, "Mega");
				_megaPackPricesProvider = new PackTwoPricesProvider(priceExtractor, _defaultOneYearPrice, _defaultUnlimitedPrice,
					_defaultDiscountPrice, _defaultDiscount);
				return _megaPackPricesProvider;
			}
		}
		private decimal? _unlimitedPrice;
		private decimal? _oneYearPrice;
		private readonly decimal _defaultOneYearPrice=39;
		private readonly decimal _defaultUnlimitedPrice = 69;
		private readonly decimal _defaultDiscountPrice= 10.99m;
		private readonly int _defaultDiscount = 45;
		public MegaPackTwoPricesProvider(IRemotePricesGetter remotePricesGetter)
		{
			_remotePricesGetter = remotePricesGetter;
		}

		public decimal GetUnlimitedPrice()
		{
			// The nullable field caches the first answer, so later changes in remote prices or
			// country are not seen by this instance.
			return (_unlimitedPrice ?? (_unlimitedPrice = MegaPackPricesProvider.GetUnlimitedPrice())).Value;
		}

		public decimal GetOneYearPrice()
		{
			return (_oneYearPrice ?? (_oneYearPrice = MegaPackPricesProvider.GetOneYearPrice())).Value;
		}

	}
}
