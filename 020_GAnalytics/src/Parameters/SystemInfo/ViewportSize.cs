using GAnalytics.Extensions;
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.SystemInfo
{
	public class ViewportSize : AParameter<string>
	{
		/// <summary>
		/// Sent under the key "vp", and checked the same way as ScreenResolution.
		/// </summary>
		public ViewportSize(int width, int height) : base("vp", width + "x" + height, new StringBytesLessThanValidator(20).And(new ResolutionStringValidator()))
		{ }
	}
}
