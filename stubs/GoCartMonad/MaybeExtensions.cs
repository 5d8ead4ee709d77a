// Stand-in for the GoCartMonad package's null-safe extensions on any reference.
using System;

namespace GoCartMonad
{
    public static class MaybeExtensions
    {
        public static void Do<T>(this T value, Action<T> action) where T : class
        {
            if (value != null)
            {
                action(value);
            }
        }
    }
}
