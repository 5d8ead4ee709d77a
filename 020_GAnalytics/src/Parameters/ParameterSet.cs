/*
 * Combines parameters, which may themselves be sets, into one query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GAnalytics.Parameters
{
	public class ParameterSet : IParameter
	{
		private readonly IList<IParameter> _parameters;

		public ParameterSet(IList<IParameter> parameters)
		{
			_parameters = parameters;
		}

		public ParameterSet()
			: this(new List<IParameter>{ Parameter.Empty })
		{ }

		public ParameterSet(IParameter s1, IParameter s2)
			: this(new List<IParameter>{ s1, s2 })
		{}

		public ParameterSet(IParameter s1, IParameter s2, IParameter s3)
			: this(new List<IParameter> {s1, s2, s3})
		{ }

		public string GetEscapedString()
		{
			// Empty parts are filtered out before joining, so ("dl=x", empty, "dt=y") gives
			// "dl=x&dt=y", and a set holding only empty parts gives "".
			return string.Join("&", _parameters.Select(s => s.GetEscapedString()).Where(s => !String.IsNullOrEmpty(s)));
		}
	}
}
