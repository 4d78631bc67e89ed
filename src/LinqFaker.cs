/*
 * Hand-written enumerator loops stand in for LINQ's FirstOrDefault, Min and Max over an
 * ICollection, and each walks the collection once with the supplied delegate.
 */
using System;
using System.Collections.Generic;

public static class LinqFaker
{
    #region Simple Methods
    /// <summary>
    /// Has no null checks, and returns default(T) when nothing matches, so a matching element equal
    /// to default(T) cannot be told apart from no match.
    /// </summary>
    public static T FirstOrDefault<T>(ICollection<T> collection, Func<T, bool> predicate)
    {
        var iterator = collection.GetEnumerator();
        while (iterator.MoveNext())
        {
            if (predicate(iterator.Current)) return iterator.Current;
        }
        return default(T);
    }

    /// <summary>
    /// A null selector, a null collection or an empty collection returns defaultValue. Otherwise
    /// selector values 3, -1 and 5 give -1, and NaN values never win because every comparison with
    /// NaN is false.
    /// </summary>
    public static float Min<T>(ICollection<T> collection, Func<T, float> selector, float defaultValue = float.MaxValue)
    {
        if (selector != null && collection != null && collection.Count > 0)
        {
            var min = float.MaxValue;
            var iterator = collection.GetEnumerator();
            while (iterator.MoveNext())
            {
                var value = selector(iterator.Current);
                if (value < min)
                    min = value;
            }
            return min;
        }
        return defaultValue;
    }

    /// <summary>
    /// Mirrors Min but starts from float.MinValue, the most negative finite float, so any finite
    /// value replaces it.
    /// </summary>
    public static float Max<T>(ICollection<T> collection, Func<T, float> selector, float defaultValue = float.MinValue)
    {
        if (selector != null && collection != null && collection.Count > 0)
        {
            var max = float.MinValue;
            var iterator = collection.GetEnumerator();
            while (iterator.MoveNext())
            {
                var value = selector(iterator.Current);
                if (value > max)
                    max = value;
            }
            return max;
        }
        return defaultValue;
    }
    #endregion

}
