using System.Text.RegularExpressions;

namespace GAnalytics.Parameters.Validation
{
    public class VersionStringValidator : ParameterValidator<string>
    {
        /// <summary>
        /// The match is unanchored, so extra text around four dot-separated numbers still passes.
        /// </summary>
        public VersionStringValidator()
            : base(s => Regex.Match(s, @"\d+\.\d+\.\d+\.\d+").Success) 
        {
        }
    }
}
