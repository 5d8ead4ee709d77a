/*
 * Analytics event class with no members, so it carries no data beyond its type.
 */
namespace Analytics.Events.FVC
{
	public class ConversionWindowSpeedUpButtonClickEvent : IEvent
	{
		
	}
}
