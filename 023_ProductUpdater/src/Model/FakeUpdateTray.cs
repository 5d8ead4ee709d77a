/*
 * Fake-update tray settings, bound from JSON by the attribute key names, which incoming data must
 * match rather than the property names.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	[JsonObject]
	public class FakeUpdateTray
	{
		[JsonProperty("FakeUpdateFistShowInDays")]
		public double FakeUpdateFirstShownInDays { get; set; }

		[JsonProperty("FakeUpdateFirstShownSinceDaysAfterInstallation")]
		public double FakeUpdateFirstShownSinceDaysAfterInstallation { get; set; } = 1;

		[JsonProperty("CycleIntervalInDays")]
		public double CycleIntervalInDays { get; set; }

		[JsonProperty("IntervalBetweenProductsInMinutes")]
		public double IntervalBetweenProductsInMinutes { get; set; }

		[JsonProperty("Enabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty("FakeUpdateTrayTimeShownInSec")]
		public int FakeUpdateTrayTimeShownInSec { get; set; }

		/// <summary>
		/// When the key is absent, Populate fills in -1, so the value is null only if the JSON
		/// gives null explicitly.
		/// </summary>
		[DefaultValue(-1)]
		[JsonProperty("UpdateDayOfWeek", DefaultValueHandling = DefaultValueHandling.Populate)]
		public int? UpdateDayOfWeek { get; set; }
	}
}
