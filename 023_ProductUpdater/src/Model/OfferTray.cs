/*
 * Offer tray settings from JSON; when keys are absent the offer starts two days after
 * installation, with five minutes between offer and update.
 */
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	[JsonObject]
	public class OfferTray
	{
		[JsonProperty("Enabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty("ShowSinceDaysAfterInstallation")]
		public int ShowSinceDaysAfterInstallation { get; set; } = 2;

		[JsonProperty("IntervalBetweenOfferAndUpdateInMinutes")]
		public double IntervalBetweenOfferAndUpdateInMinutes { get; set; } = 5;
	}
}
