/*
 * Builds a store checkout link for one product path suffix and a fixed price, passing the price in
 * cents as a query tag.
 */
using System;
using System.Text;
using Common.Tools;


namespace ProductUpdater.Model
{
	public class FastSpringPayment:IWebPayment
	{
		private double _price;
		private string _currencyCode;
		private string _userGuid;
		private string _url = "https://sites.fastspring.com/store-id/product/";
		private string _urlEnd;

		public FastSpringPayment(string urlEnd, double price)
		{
			_urlEnd = urlEnd;
			_price = price;
		}

		private string GenerateLink(double priceInDollars)
		{
			// Rounds to cents with banker's rounding before scaling: 10.999 becomes 1100, and
			// 10.005 becomes 1000 because the midpoint rounds to the even 10.00.
			var priceInCents = Convert.ToInt32(Math.Round(Convert.ToDecimal(priceInDollars), 2)*100);

			var sb = new StringBuilder(_url + _urlEnd);
			sb.Append("?");
			sb.Append(String.Format("tags=total={0}", priceInCents));

			return sb.ToString();
		}

		public string GenerateLink()
		{
			return GenerateLink(_price);
		}

		public void SetPaymentSessionGuid(Guid guid)
		{
			
		}

		public void SendAnalytics()
		{
		}
	}
}
