// Stand-in for the AttachedCommandBehavior library's BehaviorBinding: one event-to-command entry of a collection.
using System.Windows;

namespace Common
{
    public class BehaviorBinding : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorBinding();
        }
    }
}
