using System.Collections.Generic;
using System.Linq;

namespace Toggling.Experiments
{
    /// <summary>
    /// Picks one of the given variants with a chance proportional to its weight; a variant without a
    /// weight, or with weight 0, is never picked. With nothing to pick the result is default(T).
    /// </summary>
    public class EngagedCroupier<T> : ICroupier<T>
    {
        readonly IDictionary<T, int> _weights;
        readonly IRandom _random;

        public EngagedCroupier(IDictionary<T, int> weights, IRandom random)
        {
            _weights = weights;
            _random = random;
        }

        public T RollTheDice(IList<T> variants)
        {
            var candidates = variants.Where(x => x != null && _weights.ContainsKey(x) && _weights[x] > 0).ToList();
            var total = candidates.Sum(x => _weights[x]);
            if (total == 0) return default(T);

            var roll = _random.Next(total);
            foreach (var candidate in candidates)
            {
                roll -= _weights[candidate];
                if (roll < 0) return candidate;
            }

            return default(T);
        }
    }
}
