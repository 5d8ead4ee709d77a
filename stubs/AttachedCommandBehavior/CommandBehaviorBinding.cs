// Stand-in for the AttachedCommandBehavior library's CommandBehaviorBinding: what an event is bound to.
using System;
using System.Windows.Input;

namespace Common
{
    public class CommandBehaviorBinding
    {
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public Action<object> Action { get; set; }
    }
}
