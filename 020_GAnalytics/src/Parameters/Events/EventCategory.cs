/*
 * Event category field "ec"; values longer than 150 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Events
{
	public class EventCategory : AParameter<string>
	{
		public EventCategory(string category) : base("ec", category, new StringBytesLessThanValidator(150))
		{}
	}
}
