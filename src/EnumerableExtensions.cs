/*
 * Null-or-empty test for any sequence; Any reads one element at most.
 */
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtensions
{
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
    {
        return collection == null || !collection.Any();
    }
}
