/*
 * Static facade that holds the one service the expression extensions query. InitWith keeps the
 * first service it receives and ignores later calls until Clear resets it. Get starts every
 * expression chain with an always-true predicate, and the chain methods add conditions to it.
 */
namespace SplitTesting
{
    public static class SplitTests
    {
        static ISplitTestingService _service;

        public static void InitWith(ISplitTestingService splitTestingService)
        {
            if (_service != null) return;

            _service = splitTestingService;
        }

        public static void Clear()
        {
            _service = null;
        }

        public static bool WasAdded<T>() where T : class, ISplitTest, new()
        {
            return _service.WasAdded<T>();
        }

        public static SplitTestExpression<T> Get<T>() where T : class, ISplitTest, new()
        {
            return new SplitTestExpression<T>(() => true);
        }

        public static SplitTestGroup GetSplitTestGroupFor<T>() where T : class, ISplitTest, new() => _service.GetSplitTest<T>().CurrentGroup;
    }
}
