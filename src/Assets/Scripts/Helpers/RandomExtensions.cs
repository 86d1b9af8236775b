/*
 * Integer random helpers built on UnityEngine.Random. UniqueRandom keeps a separate history list
 * for each max in a shared static dictionary. It keeps redrawing until it gets an unused value, so
 * every value in 0..max-1 comes out once before any repeats.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace WelmeVex.Helpers {

public static class RandomExtensions {

    public static int Below(int max) 
    {
        // Scales Random.value (0 to 1) to 0..10000, then takes a modulo. For example, 0.37 gives
        // 3700 % 6 = 4. Positive max yields 0..max-1; max 0 throws DivideByZeroException.
        return Mathf.RoundToInt(10000f * UnityEngine.Random.value) % max;
    }

    public static int Between(int min, int max)
    {
        // max is exclusive: Between(5, 8) returns 5, 6 or 7.
        return min + Below(max - min);
    }

    // Unique data inside blocks
    static Dictionary<int, List<int>> _uniqueRandomHistory = new Dictionary<int,List<int>>();
    
    public static int UniqueRandom(int max) {
        var history = GetUniqueRandomHistory(max);
        var result = Below(max);
        while (history.Contains(result))
        {
            result = Below(max);
        }
        history.Add(result);                
        // Once every value has been used, the history empties. With max 3, after 2 and then 0 the
        // next call must return 1, and the following call starts a fresh pass.
        if (history.Count == max)
        { // unmark all for next pass
            history.Clear(); 
        }
        return result;
    }

    /// <summary>
    /// Creates the list lazily. Every caller using the same max shares one history.
    /// </summary>
    public static List<int> GetUniqueRandomHistory(int max) {
        if (!_uniqueRandomHistory.ContainsKey(max))
            _uniqueRandomHistory.Add(max, new List<int>());
        return _uniqueRandomHistory[max];
    }
}

}
