/*
 * Joins two parameters into one ParameterSet, so a.Add(b).Add(c) nests sets that still render flat
 * as "a&b&c".
 */
using System.Collections.Generic;
using GAnalytics.Parameters;
using ParameterSet = GAnalytics.Parameters.ParameterSet;

namespace GAnalytics.Extensions
{
	public static class RequestStringExtension
	{
		public static IParameter Add(this IParameter current, IParameter next)
		{
			return new ParameterSet(new List<IParameter>{current, next});
		}
	}
}
