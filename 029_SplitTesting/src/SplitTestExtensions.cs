/*
 * Chains conditions onto a SplitTestExpression. Each method wraps the previous predicate in a new
 * one that ANDs it with a query to the static SplitTests facade. Nothing reaches the service until
 * the final expression is read as bool, and && stops at the first false term.
 */
namespace SplitTesting
{
    public static class SplitTestExtensions
    {
        public static SplitTestExpression<T> Added<T>(this SplitTestExpression<T> ex) where T : class, ISplitTest, new()
        {
            return new SplitTestExpression<T>(() => ex.Result() && SplitTests.WasAdded<T>());
        }

        public static SplitTestExpression<T> RolledWith<T>(this SplitTestExpression<T> ex, SplitTestGroup group) where T : class, ISplitTest, new()
        {
            // == compares references, so only the same SplitTestGroup instance the test holds,
            // such as its static Groups field, matches.
            return new SplitTestExpression<T>(() => ex.Result() && SplitTests.GetSplitTestGroupFor<T>() == group);
        }

        public static SplitTestExpression<T> AddedAndRolledWith<T>(this SplitTestExpression<T> ex, SplitTestGroup group) where T : class, ISplitTest, new()
        {
            return new SplitTestExpression<T>(() => ex.Result() && SplitTests.WasAdded<T>() && SplitTests.GetSplitTestGroupFor<T>() == group);
        }
    }
}
