using System;

using GAnalytics.Extensions;
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.AppTracking
{
	public class AppVersion : AParameter<string>
	{

		public AppVersion(string version)
			: base("av", version, new StringBytesLessThanValidator(100).And(new VersionStringValidator()))
		{
		}

		/// <summary>
		/// A Version with fewer than four parts, such as "1.2", fails validation and throws.
		/// </summary>
		public AppVersion(Version version)
			: this(version.ToString())
		{ }

	}
}
