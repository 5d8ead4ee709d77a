/*
 * Inherits all behavior and only supplies a fixed name to the base constructor.
 */
namespace Toggling
{
	public class FeedbackFeature : CommandLineBasedIncompleteFeature
	{
		public FeedbackFeature()
			: base("FeedbackFeature")
		{

		}
	}
}
