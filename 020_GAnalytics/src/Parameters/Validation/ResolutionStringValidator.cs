/*
 * Passes any string that contains digits, "x", digits anywhere, such as "1920x1080".
 */
using System.Text.RegularExpressions;

namespace GAnalytics.Parameters.Validation
{
	public class ResolutionStringValidator : ParameterValidator<string> 
	{
		public ResolutionStringValidator()
			: base(s => Regex.Match(s, @"\d+x\d+").Success)
		{}
	}
}
