/*
 * Exposes a parameter that may be absent, which lets delayed collectors skip unmarked items.
 */
using GoCartMonad; // Nuget Required

namespace GAnalytics.Parameters
{
	public interface IOnceSendParameter<out T> {
		Maybe<IParameter> Value { get; }

	}

}
