/*
 * Screen resolution field "sr", built as width "x" height; for example, 1920 and 1080 give
 * "sr=1920x1080".
 */
using GAnalytics.Extensions;
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.SystemInfo
{
	public class ScreenResolution : AParameter<string>
	{
		public ScreenResolution(int width, int height) : base("sr", width + "x" + height, new StringBytesLessThanValidator(20).And( new ResolutionStringValidator()))
		{}
	}
}
