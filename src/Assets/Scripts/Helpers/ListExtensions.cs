/*
 * Index-loop helpers for any IList<T>, used in place of LINQ: searching, counting, copying matches
 * into another list, removing, shuffling and picking at random. The removal helpers first find an
 * index with QIndexOf, QIndexOfReverse or QVectorIndexOf and remove only when that index is not
 * -1. Shuffle and both Random overloads draw from RandomExtensions.Below, which reads the global
 * UnityEngine.Random state. Because of that, seeding in Shuffle also affects every other random
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeVex.Helpers {

public static class  ListExtensions {

    /// <summary>
    /// On an empty list this returns default(T), so with reference types a null result can mean
    /// either an empty list or a null first element.
    /// </summary>
    public static T QFirst<T>(this IList<T> list) 
    {
        return list.Count > 0 ? list[0] : default(T);
    }

    /// <summary>
    /// Holds one comparer per element type, keyed by typeof(T); only GetComparer reads or fills it.
    /// </summary>
    static Dictionary<System.Type, object> ComparerCache = new Dictionary<Type, object>();
    /// <summary>
    /// This is a Fisher-Yates pass: position i swaps with a random index from i to count-1. With
    /// count 3, i=0 picks from 0..2, i=1 picks from 1..2, and i=2 swaps only with itself. A nonzero
    /// seed makes the order repeatable by reseeding Unity's global generator. A seed of 0 leaves
    /// the current random state as it is.
    /// </summary>
    public static IList<T> Shuffle<T>(this IList<T> list, int seed = 0) {
        if (seed != 0) UnityEngine.Random.seed = seed;
        var count = list.Count;
        for (int i = 0; i < count; i ++)
        {
            // Below(count - i) returns 0..count-i-1, so index never goes below i or past the last
            // element.
            var index = i + RandomExtensions.Below(count - i);
            var t = list[index];
            list[index] = list[i];
            list[i] = t;
        }
        // Reseeds from the current millisecond (0-999) so that later random calls do not replay
        // the fixed seed.
        if (seed != 0) UnityEngine.Random.seed = DateTime.Now.Millisecond;
        return list;
    }

    /// <summary>
    /// This is a fixed reorder with no randomness: each odd index i in the first half swaps with
    /// the element halfpoint places later. For [a,b,c,d,e,f], halfpoint is 3 and i=1 swaps with 4,
    /// giving [a,e,c,d,b,f]. i=3 is skipped because 3+3 is not below 6.
    /// </summary>
    public static IList<T> DeckShuffle<T>(this IList<T> list)
    {
        var count = list.Count;
        var halfpoint = count / 2;
        for (int i = 1; i <= halfpoint; i += 2)
        {
            if (i + halfpoint < count)
            {
                var t = list[i + halfpoint];
                list[i + halfpoint] = list[i];
                list[i] = t;
            }
        }
        return list;
    }

    public static int QCount<T>(this IList<T> list, Func<T, bool> predicate) 
    {
        var count = 0;
        for ( int i = 0; i < list.Count; i ++)
        {
            if (predicate(list[i])) count ++;
        }        
        return count;
    }

    /// <summary>
    /// After RemoveAt, the next element shifts into slot i. Stepping i back makes it get tested
    /// too; without that, adjacent matches would be missed.
    /// </summary>
    public static void QRemoveAll<T>(this IList<T> list, Func<T, bool> predicate)
    {
        for ( int i = 0; i < list.Count; i ++)
        {
            if (predicate(list[i]))
            {
                list.RemoveAt(i);
                i --;
            }
        }
    }

    /// <summary>
    /// Removes only the first element equal to t, and does nothing if t is absent.
    /// </summary>
    public static void QRemove<T>(this IList<T> list, T t)
    {
        var index = list.QIndexOf(t);
        if (index >= 0 && index < list.Count)
        {
            list.RemoveAt(index);
        }
    }

    public static void QRemoveLast<T>(this IList<T> list)
    {
        if (list.Count > 0)
        {
            list.RemoveAt(list.Count - 1);      
        }
    }

    /// <summary>
    /// Same as QRemove, but it removes the last occurrence of t.
    /// </summary>
    public static void QRemoveReverse<T>(this IList<T> list, T t)
    {
        var index = list.QIndexOfReverse(t);
        if (index >= 0 && index < list.Count)
        {
            list.RemoveAt(index);
        }
    }

    public static bool QAny<T>(this IList<T> list, Func<T, bool> predicate)
    {
        for (int i = 0; i < list.Count; i ++)
        {
            if (predicate(list[i])) return true;
        }
        return false;
    }

    public static T QFind<T>(this IList<T> list, Func<T, bool> predicate)
    {
        for (int i = 0; i < list.Count; i ++)
        {
            if (predicate(list[i])) return list[i];
        }
        return default(T);
    }

    /// <summary>
    /// Scans from the end, so it returns the last match, or default(T) when nothing matches.
    /// </summary>
    public static T QLast<T>(this IList<T> list, Func<T, bool> predicate)
    {
        for (int i = list.Count - 1; i >= 0; i --)
        {
            if (predicate(list[i])) return list[i];
        }
        return default(T);
    }

    public static T QLast<T>(this IList<T> list)
    {
        return list.Count > 0 ? list[list.Count - 1] : default(T);
    }

    public static bool QContains<T>(this IList<T> list, T t)
    {
        return list.QIndexOf(t) >= 0;
    }

    /// <summary>
    /// Appends to target without clearing it first.
    /// </summary>
    public static void QAddWhere<T>(this IList<T> list, IList<T> target, Func<T, bool> predicate) 
    {
        for ( int i = 0; i < list.Count; i ++)
        {
            if (predicate(list[i])) target.Add(list[i]);
        }
    }

    /// <summary>
    /// Appends one mapped value per source element, in source order.
    /// </summary>
    public static void QSelectTo<T, S>(this IList<T> list, IList<S> target, Func<T, S> selector) 
    {
        for ( int i = 0; i < list.Count; i ++)
        {
            target.Add(selector(list[i]));
        }
    }

    public static int QIndexOf<T>(this IList<T> list, Func<T,bool> predicate) 
    {
        for ( int i = 0; i < list.Count; i ++)
        {
            if (predicate(list[i])) return i;
        }
        return -1;
    }

    public static int QIndexOf<T>(this IList<T> list, T t) 
    {
        for ( int i = 0; i < list.Count; i ++)
        {
            // EqualityComparer<T>.Default uses IEquatable<T> or Equals when available and handles
            // null elements without throwing.
            if (EqualityComparer<T>.Default.Equals(list[i], t)) return i;
        }
        return -1;
    }

    public static int QIndexOfReverse<T>(this IList<T> list, T t) 
    {
        for ( int i = list.Count - 1; i >= 0; i --)
        {
            if (EqualityComparer<T>.Default.Equals(list[i], t)) return i;
        }
        return -1;
    }

    public static bool QVectorContains(this IList<Vector3> list, Vector3 t)
    {
        return list.QVectorIndexOf(t) >= 0;
    }

    public static void QVectorRemove(this IList<Vector3> list, Vector3 t)
    {
        var index = list.QVectorIndexOf(t);
        if (index >= 0 && index < list.Count)
        {
            list.RemoveAt(index);
        }
    }

    public static int QVectorIndexOf(this IList<Vector3> list, Vector3 t) 
    {
        for ( int i = 0; i < list.Count; i ++)
        {
            // Unity's Vector3 == treats vectors as equal within a tiny tolerance, so
            // near-identical positions also match.
            if ((list[i] == t)) return i;
        }
        return -1;
    }

    /// <summary>
    /// Creates the default comparer the first time a type is seen and returns the cached instance
    /// after that.
    /// </summary>
    public static IEqualityComparer<T> GetComparer<T>()
    {
        var type = typeof(T);
        if (!ComparerCache.ContainsKey(type))
            ComparerCache.Add(type, EqualityComparer<T>.Default);
        return ComparerCache[type] as IEqualityComparer<T>;
    }

    public static T Random<T>(this IList<T> list)
    {
        // Below takes a modulo by Count, so an empty list throws DivideByZeroException.
        return list[RandomExtensions.Below(list.Count)];
    }

    public static T Random<T>(this IList<T> list, T exclude)
    {
        var r = RandomExtensions.Below(list.Count);
        var i = list.QIndexOf(exclude);
        // If the draw lands on the first index of exclude, it moves to a neighbour: index 0
        // becomes 1, any other index r becomes r-1. With count 4 and exclude at index 2, a draw of
        // 2 returns index 1. A one-item list still returns the excluded item. If exclude is
        // absent, i is -1 and never matches.
        if (r == i && list.Count > 1) r += r == 0 ? 1 : -1;
        return list[r];
    }
}

}
