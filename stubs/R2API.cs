// Stand-in for R2API, the modding library: the submodule attribute and ForEachTry.
using System;
using System.Collections.Generic;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item; one item's exception is kept in exceptions, where given,
        /// and the rest still run.
        /// </summary>
        public static void ForEachTry<T>(this IEnumerable<T> items, Action<T> action, IDictionary<T, Exception> exceptions)
        {
            foreach (T item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception exception)
                {
                    if (exceptions != null)
                    {
                        exceptions[item] = exception;
                    }
                }
            }
        }
    }
}
