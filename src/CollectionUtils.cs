/*
 * Extension helpers that run an action on each item and pop a dictionary entry.
 */
using System;
using System.Collections.Generic;

public static class CollectionUtils
{
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (T item in items)
            action(item);
    }

    public static TValue GetAndRemove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
    {
        // A missing key throws here, before anything is removed.
        TValue value = dictionary[key];
        dictionary.Remove(key);
        return value;
    }
}
