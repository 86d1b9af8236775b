/*
 * Maps each key string to its GetHashCode value and caches it in a static dictionary after the
 * first request. Distinct strings can still map to the same int.
 */
using System.Collections.Generic;

namespace WelmeVex.Factory
{
    public static class PoolableKeyFactory
    {
        private static Dictionary<string, int> Keys = new Dictionary<string, int>(100);

        public static int Get(string key)
        {
            if (!Keys.ContainsKey(key))
            {
                Keys.Add(key, key.GetHashCode());
            }

            return Keys[key];
        }
    }
}
