/*
 * Subscription record read from JSON with lowercase camel-case keys; status maps to the
 * SubscriptionStatuses enum, and missing dates stay DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	public class Subscription
	{
		[JsonProperty(PropertyName = "status")]
		public SubscriptionStatuses Status { get; set; }

		[JsonProperty(PropertyName = "isCanceledByUser")]
		public bool IsCanceledByUser { get; set; }

		[JsonProperty(PropertyName = "product")]
		public string Product { get; set; }

		[JsonProperty(PropertyName = "purchaseDateTime")]
		public DateTime PurchaseDateTime { get; set; }

		[JsonProperty(PropertyName = "expirationDate")]
		public DateTime ExpirationDate { get; set; }
	}
}
