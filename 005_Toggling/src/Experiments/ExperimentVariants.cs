using System;
using System.Collections.Generic;
using System.Linq;

namespace Toggling.Experiments
{
    /// <summary>
    /// Every value of the variants enum T.
    /// </summary>
    public class ExperimentVariants<T> where T : struct
    {
        public IList<T> All { get; } = Enum.GetValues(typeof(T)).Cast<T>().ToList();
    }
}
