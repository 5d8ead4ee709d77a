/*
 * Timing hit rendered as "t=timing&utc=...&plt=..." from a category and a duration.
 */
using System;

namespace GAnalytics.Parameters.Timing
{
	public class TimingHit : Hit<TimingParameters>
	{
		public TimingHit(TimingParameters hitParameters)
			: base(HitType.Type.timing, hitParameters)
		{}

		public TimingHit(string category, TimeSpan timeSpan)
			: base(HitType.Type.timing, new TimingParameters(category, timeSpan))
		{}
	}
}
