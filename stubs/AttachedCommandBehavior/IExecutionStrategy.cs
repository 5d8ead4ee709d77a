// Stand-in for the AttachedCommandBehavior library's IExecutionStrategy: runs a behavior binding.
namespace Common
{
    public interface IExecutionStrategy
    {
        CommandBehaviorBinding Behavior { get; set; }

        void Execute(object parameter);
    }
}
