/*
 * Analytics event for a successful in-app loading, with two constructors. The short one sets only
 * pack and offer type, and the full one sets all six get-only properties.
 */
using System;

namespace Analytics.Events.FVC
{
	public class SuccessInAppLoadingEvent : IEvent
	{
		public string PackType { get; }
		public string OfferType { get; }
		public string Location { get; }
		public Guid PaymentSessionId { get; }
		public string PaymentSystemTwoLetters { get; }
		public long Duration { get; }

		/// <summary>
		/// Properties not set here keep their defaults: Location and PaymentSystemTwoLetters are
		/// null, PaymentSessionId is Guid.Empty, and Duration is 0.
		/// </summary>
		public SuccessInAppLoadingEvent(string packType, string offerType)
		{
			PackType = packType;
			OfferType = offerType;
		}

		public SuccessInAppLoadingEvent(string packType, string offerType, string location, Guid paymentSessionId,
			string paymentSystemTwoLetters, long duration)
		{
			PackType = packType;
			OfferType = offerType;
			Location = location;
			PaymentSessionId = paymentSessionId;
			PaymentSystemTwoLetters = paymentSystemTwoLetters;
			Duration = duration;
		}
	}
}
