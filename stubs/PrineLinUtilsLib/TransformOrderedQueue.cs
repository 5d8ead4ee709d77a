// Stand-in for the engine's PrineLinUtilsLib ordered transform queue: keeps the transforms it is given.
using System.Collections.Generic;

namespace PrineLinUtilsLib
{
    public class TransformOrderedQueue
    {
        private readonly List<object> _transforms = new List<object>();

        public void Add(object transform)
        {
            _transforms.Add(transform);
        }
    }
}
