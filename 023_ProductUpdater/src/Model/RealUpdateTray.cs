/*
 * Real update tray settings from JSON; absent keys mean disabled, no repeats and a zero-hour
 * cycle.
 */
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	[JsonObject]
	public class RealUpdateTray
	{
		[JsonProperty("CycleIntervalInHours")]
		public double CycleIntervalInHours { get; set; }

		[JsonProperty("ShowRepeatedly")]
		public bool ShowRepeatedly { get; set; }

		[JsonProperty("Enabled")]
		public bool IsEnabled { get; set; }
	}
}
