/*
 * Three cut-video analytics event types sit inside one container class, which is tagged as
 * belonging to the CutVideoFoundlingSplitTest experiment. Each nested event records the format
 * string, and only the OK-click event also records whether there were changes.
 */
using SplitTesting;
using SplitTesting.Tests;

namespace Analytics.Events.FVC
{
	[ShouldBeRemovedWithExperiment(typeof(CutVideoFoundlingSplitTest))]
	public class CutVideoEvents
	{
		public class OkClickedEvent : IEvent
		{
			public bool HasChanges { get; }

			public string Format { get; }

			public OkClickedEvent(bool hasChanges, string format)
			{
				HasChanges = hasChanges;
				Format = format;
			}
		}

		public class WindowClosedEvent : IEvent
		{
			public string Format { get; }

			public WindowClosedEvent(string format)
			{
				Format = format;
			}
		}

		public class CutVideoButtonClickedEvent : IEvent
		{
			public CutVideoButtonClickedEvent(string format) => Format = format;

			public string Format { get; }
		}
	}
}
