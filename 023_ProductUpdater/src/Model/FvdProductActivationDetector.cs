/*
 * Reports activation from two registry values, each passed through DataProtection.DecodeString: a
 * premium flag that must decode to true, or a license key that must decode to non-empty text. The
 * premium check runs first and the key check only when it fails; each opens its own read-only
 * session and logs the decoded value.
 */
using System;
using Common.Tools;
using ProductUpdater.Tools;

namespace ProductUpdater.Model
{
	public class FvdProductActivationDetector : IProductActivationDetector
	{
		private readonly IRegedit _regedit;
		private readonly IPeephole _peephole;
		private const string PremiumPackActivatedString = "PremiumPackActivated";
		private const string SuperSalePackLicenseKeyString = "SuperSalePackLicenseKey";

		public FvdProductActivationDetector(IRegedit regedit, IPeephole peephole)
		{
			_regedit = regedit;
			_peephole = peephole;
		}

		public bool UserHasActivatedProducts()
		{
			return IsPremiumPackActivated() || IsSuperSalePackActivated();
		}

		private bool IsPremiumPackActivated()
		{
			// A missing value yields the encoded form of false as the default, so it goes through
			// the same decode and parse path as a stored value.
			var encodeString = DataProtection.EncodeString("false");
			using (var session = _regedit.OpenReadonlySession())
			{
				var premiumPackStateEncoded = session.GetValue(PremiumPackActivatedString, encodeString);
				var premiumPackState = DataProtection.DecodeString(premiumPackStateEncoded, default(DataProtection.Scope), false);
				_peephole.WriteLine(String.Format("{0} IsPremiumPackActivated decoded value: {1}",
					nameof(FvdProductActivationDetector), premiumPackState));
				bool state;
				if (bool.TryParse(premiumPackState, out state) && state)
					return true;
			}
			return false;
		}

		private bool IsSuperSalePackActivated()
		{
			using (var session = _regedit.OpenReadonlySession())
			{
				var key = session.GetValue(SuperSalePackLicenseKeyString, String.Empty);
				var superslalePackKey = DataProtection.DecodeString(key, default(DataProtection.Scope), false);
				_peephole.WriteLine(String.Format("{0} IsSuperSalePackActivated decoded value: {1}",
					nameof(FvdProductActivationDetector), superslalePackKey));

				// Any non-empty decoded text counts; the key's content is not checked.
				return !string.IsNullOrEmpty(superslalePackKey);
			}
		}
	}
}
