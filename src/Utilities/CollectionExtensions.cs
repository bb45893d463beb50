using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// ForEach over any sequence (arrays from GetComponentsInChildren, query results), as List.ForEach does for lists.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
