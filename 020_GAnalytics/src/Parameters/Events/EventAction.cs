/*
 * Event action field "ea"; values longer than 500 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Events
{
	public class EventAction : AParameter<string>
	{
		public EventAction(string action) : base("ea", action, new StringBytesLessThanValidator(500))
		{}
	}
}
