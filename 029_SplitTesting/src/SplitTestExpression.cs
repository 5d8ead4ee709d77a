/*
 * Holds a deferred boolean check about split test T; the predicate runs only when Result is called
 * or the expression is converted to bool, so each evaluation reads current service state.
 */
using System;

namespace SplitTesting
{
    public class SplitTestExpression<T> where T : class, ISplitTest, new()
    {
        readonly Func<bool> _predicate;

        public static implicit operator bool(SplitTestExpression<T> ex)
        {
            return ex.Result();
        }

        internal SplitTestExpression(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public bool Result()
        {
            return _predicate();
        }
    }
}
