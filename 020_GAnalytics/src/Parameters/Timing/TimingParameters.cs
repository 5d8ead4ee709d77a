/*
 * Timing fields in a fixed order: the user timing category first, then the page load time in
 * milliseconds.
 */
using System;
using System.Collections.Generic;

using GAnalytics;
using GAnalytics.Parameters;

namespace GAnalytics.Parameters.Timing
{
	public class TimingParameters : ParameterSet
	{
		public TimingParameters(string category, TimeSpan timeSpan)
			: base(new List<IParameter>
			{
				new UserTimingCategory(category),
				new PageLoadTime(timeSpan)
			})
		{}
	}
}
