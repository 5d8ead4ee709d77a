/*
 * Event label field "el"; values longer than 500 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Events
{
	public class EventLabel : AParameter<string>
	{
		public EventLabel(string label) : base("el", label, new StringBytesLessThanValidator(500))
		{
		}
	}
}
