/*
 * Joins a list of parameters, in list order, into one '&'-separated string and skips parts that
 * write nothing. Sets can nest, because a set is itself a parameter.
 */
using System.Collections.Generic;
using System.Linq;

namespace MigrationTool.Analytics.Parameters
{
    public class ParameterSet : IParameter
    {
        private readonly IList<IParameter> _parameters;

        public ParameterSet(IList<IParameter> parameters)
        {
            _parameters = parameters;
        }

        public ParameterSet(IParameter s1, IParameter s2, IParameter s3) : this(new List<IParameter> {s1, s2, s3})
        {
        }

        public string GetEscapedString()
        {
            // Skipping empty parts keeps stray '&' out; for example, parts "a=1", "" and "b=2"
            // give "a=1&b=2".
            var stringParameters = _parameters
                .Select(s=>s.GetEscapedString())
                .Where(s=>!string.IsNullOrEmpty(s));
            return string.Join("&", stringParameters);
        }
    }
}
