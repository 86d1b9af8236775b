/*
 * A small map kept as two parallel lists, where a key and its value share an index, and lookups
 * scan linearly with the supplied comparer. That comparer must not be null once any key exists.
 * Add does not check for duplicates, so after adding a key twice the indexer and Remove act only
 * on the first match. Reading a missing key returns default(V), while the indexer setter updates
 * an existing key or appends a new one.
 */
using System.Collections.Generic;

namespace WelmeVex.Helpers
{
    public class KeyList<K, V>
    {
        private IList<K> _keys;
        private IList<V> _values;
        private IEqualityComparer<K> _comparer;

        public KeyList(int capacity, IEqualityComparer<K> comparer)
        {
            _keys = new List<K>(capacity);
            _values = new List<V>(capacity);
            _comparer = comparer;
        }

        public V this[K key]
        {
            get
            {
                int index = IndexOf(key);
                if (index >= 0)
                {
                    return _values[index];
                }
                else
                {
                    return default(V);
                }
            }

            set
            {
                int index = IndexOf(key);
                if (index >= 0)
                {
                    _values[index] = value;
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public void Add(K key, V value)
        {
            _keys.Add(key);
            _values.Add(value);
        }

        public void Remove(K key)
        {
            int index = IndexOf(key);
            if (index >= 0)
            {
                // Both lists are removed at the same index to keep keys and values aligned.
                _keys.RemoveAt(index);
                _values.RemoveAt(index);
            }
        }

        private int IndexOf(K key)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                if (_comparer.Equals(key, _keys[i]))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
