/*
 * Lets parameters be chained: a.Add(b) builds a two-item set that writes a, then b.
 */
using System.Collections.Generic;
using MigrationTool.Analytics.Parameters;

namespace MigrationTool.Analytics.WebClient
{
    public static class RequestStringExtension
    {
        public static IParameter Add(this IParameter current, IParameter next)
        {
            return new ParameterSet(new List<IParameter>(){ current, next });
        }
    }
}
