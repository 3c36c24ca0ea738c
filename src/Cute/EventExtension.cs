using System;

namespace Cute
{
    /// <summary>
    /// Calls a delegate only when it is set, so callers need no null check of their own.
    /// </summary>
    public static class EventExtension
    {
        public static void Call(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void Call<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        public static void Call<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }

        public static void Call<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action != null)
            {
                action(arg1, arg2, arg3);
            }
        }

        public static void Call<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (action != null)
            {
                action(arg1, arg2, arg3, arg4);
            }
        }

        /// <summary>The function's result, or the type's default when it is not set.</summary>
        public static TResult Call<T, TResult>(this Func<T, TResult> func, T arg)
        {
            return func != null ? func(arg) : default(TResult);
        }
    }
}
