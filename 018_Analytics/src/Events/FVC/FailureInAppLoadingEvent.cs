/*
 * Analytics event for a failed in-app loading attempt. The constructor copies its seven arguments
 * into get-only properties, so nothing changes after creation.
 */
using System;

namespace Analytics.Events.FVC
{
	public class FailureInAppLoadingEvent : IEvent
	{
		public string PackType { get; }
		public string OfferType { get; }
		public string Location { get; }
		/// <summary>
		/// Guid is a value type, so this is never null, though Guid.Empty is stored if the caller
		/// passes it.
		/// </summary>
		public Guid PaymentSessionId { get; }
		public string PaymentSystemTwoLetters { get; }
		public long Duration { get; }
		public string Type { get; }

		public FailureInAppLoadingEvent(string packType, string offerType, string location, Guid paymentSessionId,
			string paymentSystemTwoLetters, long duration, string type)
		{
			PackType = packType;
			OfferType = offerType;
			Location = location;
			PaymentSessionId = paymentSessionId;
			PaymentSystemTwoLetters = paymentSystemTwoLetters;
			Duration = duration;
			Type = type;
		}
	}
}
