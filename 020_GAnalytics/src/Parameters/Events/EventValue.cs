/*
 * Event value field "ev"; negative numbers throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Events
{
	public class EventValue : AParameter<int>
	{
		public EventValue(int value) : base("ev", value, new IntNonNegativeValidator())
		{
		}
	}
}
