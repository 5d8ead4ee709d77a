/*
 * Event hit rendered as "t=event" followed by the category, the action and any label and value,
 * e.g. "t=event&ec=ui&ea=click".
 */
namespace GAnalytics.Parameters.Events
{
	public class EventHit : Hit<EventParameters>
	{
		public EventHit(EventParameters parameters) : base(HitType.Type.@event, parameters)
		{}

		public EventHit(string category, string action)
			: this(new EventParameters(category, action))
		{ }

		public EventHit(string category, string action, string label, int value)
			: this(new EventParameters(category, action, label, value))
		{ }

		public EventHit(string category, string action, string label)
			: this(new EventParameters(category, action, label))
		{ }
	}
}
