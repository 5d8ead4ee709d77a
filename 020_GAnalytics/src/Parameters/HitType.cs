/*
 * Hit type field "t"; the enum member name is sent, so @event renders "t=event".
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters
{
	public class HitType : AParameter<HitType.Type>
	{
		public enum Type
		{
			pageview,
			appview,
			@event,
			transaction,
			item,
			social,
			exception,
			timing
		}

		public HitType(HitType.Type hitType) : base("t", hitType)
		{

		}
	}
}
