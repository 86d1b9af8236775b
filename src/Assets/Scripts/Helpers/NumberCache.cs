/*
 * Caches the decimal strings of non-negative integers so repeated conversions reuse the same
 * string. A request past the end fills in every missing entry up to that number, so Get(50) on an
 * empty cache builds entries 0 through 50. A negative number throws on the list index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.WelmeVex.Helpers {

public static class NumberCache {

    private static List<string> _Cache = new List<string>(100);

    public static string Get(int number)
    {
        if (number >= _Cache.Count)
        {
            for ( int i = _Cache.Count; i <= number; i ++)
            {
                _Cache.Add(Convert.ToString(i));
            }
        }
        return _Cache[number];
    }
}

}
