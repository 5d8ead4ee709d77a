/*
 * Page load time field "plt" in truncated whole milliseconds; for example, 1.5 s gives "plt=1500",
 * and negative spans throw.
 */
using System;

using GAnalytics.Extensions;
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.Timing
{
	public class PageLoadTime : AParameter<int>
	{
		public PageLoadTime(TimeSpan value)
			: base("plt", (int)value.TotalMilliseconds, new IntNonNegativeValidator())
		{}
	}
}
