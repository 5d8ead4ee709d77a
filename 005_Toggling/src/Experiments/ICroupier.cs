using System.Collections.Generic;

namespace Toggling.Experiments
{
    public interface ICroupier<T>
    {
        T RollTheDice(IList<T> variants);
    }
}
