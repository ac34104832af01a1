/*
 * Compares two dictionaries by content: equal counts, and every key of a found in b with a value
 * equal under the default comparer.
 */
using System.Collections.Generic;
using System.Linq;

public static class EqualityComparerHelper
{
    public static bool DictionaryEqual<TKey, TValue>(Dictionary<TKey, TValue> a, Dictionary<TKey, TValue> b)
    {
        return a.Count == b.Count && a.All(kv => b.TryGetValue(kv.Key, out TValue value) && EqualityComparer<TValue>.Default.Equals(kv.Value, value));
    }
}
