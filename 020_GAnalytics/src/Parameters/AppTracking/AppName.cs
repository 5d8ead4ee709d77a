/*
 * App name field "an"; values longer than 100 characters throw on construction.
 */
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.AppTracking
{
	public class AppName : AParameter<string>
	{
		public AppName(string name) : base("an", name, new StringBytesLessThanValidator(100) )
		{
		}
	}
}
