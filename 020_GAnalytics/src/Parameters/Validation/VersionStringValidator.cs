using System.Text.RegularExpressions;

namespace GAnalytics.Parameters.Validation
{
	public class VersionStringValidator :ParameterValidator<string>
	{

		public VersionStringValidator()
			: base(version => Regex.Match(version, @"\d+.\d+.\d+.\d+").Success)
		{ }
	}
}
