/*
 * Analytics event with no data, tagged as belonging to the NewFFmpegAllFilesSplitTest experiment.
 */
using SplitTesting;
using SplitTesting.Tests;

namespace Analytics.Events.FVC
{
	[ShouldBeRemovedWithExperiment(typeof(NewFFmpegAllFilesSplitTest))]
	public class AddVideoAttemptEvent : IEvent
	{
		public AddVideoAttemptEvent()
		{
		}
	}
}
