/*
 * Marks a hit as non-interactive by always rendering "ni=1".
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Common
{
	public class NonInteractionHit : AParameter<int>
	{
		public NonInteractionHit() : base("ni", 1)
		{
			
		}
	}
}
