/*
 * Abstract base that implements IUniqueKeyEvent by storing a unique key given at construction.
 */
namespace Analytics.Events
{
    public abstract class UniqueKeyEventBase : IUniqueKeyEvent
    {
        protected UniqueKeyEventBase(string uniqueKey)
        {
            UniqueKey = uniqueKey;
        }

        public string UniqueKey { get; }
    }
}
