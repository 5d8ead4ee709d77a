/*
 * Push notification settings read from JSON; absent keys leave it disabled with zero retry and
 * long-polling timeouts.
 */
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	[JsonObject]
	public class PushNotifications
	{
		[JsonProperty("Enabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty("RetryTimeoutInMinutes")]
		public int RetryTimeoutInMinutes { get; set; }

		[JsonProperty("LongPollingTimeoutInMinutes")]
		public int LongPollingTimeoutInMinutes { get; set; }
	}
}
