using GAnalytics.Extensions;
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.SystemInfo
{
	public class ViewportSize : AParameter<string>
	{
		/// <summary>
		/// Sent under the key "sr", the same key as ScreenResolution, and checked the same way.
		/// </summary>
		public ViewportSize(int width, int height) : base("sr", width + "x" + height, new StringBytesLessThanValidator(20).And(new ResolutionStringValidator()))
		{ }
	}
}
