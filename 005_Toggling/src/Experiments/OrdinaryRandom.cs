using System;

namespace Toggling.Experiments
{
    public class OrdinaryRandom : IRandom
    {
        readonly Random _random = new Random();

        public int Next(int maxValue)
        {
            return _random.Next(maxValue);
        }
    }
}
