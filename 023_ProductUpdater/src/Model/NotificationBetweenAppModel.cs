/*
 * Message passed between applications; deserialization fails if Action is missing, and
 * DelayTimeMilliseconds must be present as a key.
 */
using Newtonsoft.Json;

namespace ProductUpdater.Model
{
	public class NotificationBetweenAppModel
	{
		[JsonProperty(PropertyName = "Action", Required = Required.Always)]
		public string Action { get; set; }

		[JsonProperty(PropertyName = "DelayTimeMilliseconds", Required = Required.AllowNull)]
		public double DelayTimeMilliseconds { get; set; }
	}
}
