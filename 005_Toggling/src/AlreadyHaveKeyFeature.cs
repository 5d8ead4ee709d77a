/*
 * Adds no behavior of its own; it only passes a fixed name to the base constructor.
 */
namespace Toggling
{
	public class AlreadyHaveKeyFeature : CommandLineBasedIncompleteFeature
	{
		public AlreadyHaveKeyFeature()
			: base("AlreadyHaveKeyFeature")
		{

		}
	}
}
