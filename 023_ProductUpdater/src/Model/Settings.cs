/*
 * Top-level updater settings, filled from a JSON string by PopulateObject using the attribute key
 * names. Any section missing from the JSON stays null, and the internal constructor leaves
 * everything unset.
 */
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	public class Settings
	{
		[JsonProperty("Real_Update_Tray")]
		public RealUpdateTray RealUpdateTray { get; set; }

		[JsonProperty("Fake_Update_Tray")]
		public FakeUpdateTray FakeUpdateTray { get; set; }

		[JsonProperty("Offer_Tray")]
		public OfferTray Offer { get; set; }

		[JsonProperty("OfferOnUnsubscribe_MaximumNumberOfDisplay")]
		public int OfferOnUnsubscribeMaximumNumberOfDisplay { get; set; }

		[JsonProperty("Push_Notifications")]
		public PushNotifications PushNotifications { get; set; }

		public Settings(string json)
		{
			JsonConvert.PopulateObject(json, this);
		}

		internal Settings()
		{
		}
	}
}
