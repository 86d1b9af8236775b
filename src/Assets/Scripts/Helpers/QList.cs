using System;
using System.Collections.Generic;
using System.Collections;

namespace WelmeVex.Helpers {

/// <summary>
/// An IList&lt;T&gt; backed by an array plus an explicit count. Add and Insert call Grow, which
/// doubles the capacity when the array is full. RemoveAt and Clear write default(T) into slots that
/// are freed, so stale references are not kept. Search and enumeration stop at _count, not at the
/// array length.
/// </summary>
public class QList<T> : IList<T>
{
    T[] _items;
    int _count;

    /// <summary>
    /// A capacity of 0 is allowed, because Grow raises the length to 1 on the first Add.
    /// </summary>
    public QList(int capacity)
    {
        _items = new T[capacity];
    }

    public int Count {
        get {
            return _count;
        }
    }

    public T this[int index] {
        get {
            return _items[index];
        }
        set {
            _items[index] = value;
        }
    }

    public void Add(T t)
    {
        Grow();
        _items[_count] = t;
        _count ++;
    }

    public void RemoveAt(int index)
    {
        // Shifts the later items left by one. Removing index 0 from [a,b,c] leaves [b,c,default],
        // with _count at 2.
        for (int i = index; i < _count - 1; i ++)
        {
            _items[i] = _items[i + 1];
        }
        _items[_count - 1] = default(T);
        _count --;
    }

    void Grow()
    {
        if (_count == _items.Length)
        {
            // The capacity doubles, for example 4 to 8. Math.Max turns an empty array into length
            // 1 instead of staying at 0.
            var newItems = new T[Math.Max(1, 2 * _items.Length)];
            for (int i = 0; i < _items.Length; i ++)
            {
                newItems[i] = _items[i];
            }
            Array.Clear(_items, 0, _items.Length);
            _items = newItems;
        }
    }

    public int IndexOf(T item)
    {
        for (int i = 0; i < _count; i ++)
        {
            if (EqualityComparer<T>.Default.Equals(_items[i], item)) return i;
        }
        return -1;
    }

    public void Insert(int index, T item)
    {
        // Grow runs first so that slot _count exists before items shift right to open a gap at
        // index.
        Grow();
        for (int i = _count; i > index; i --)
        {
            _items[i] = _items[i - 1];
        }
        _items[index] = item;
        _count ++;
    }

    public void Clear()
    {
        // Only the used slots are reset; the array keeps its capacity.
        for (int i = 0; i < _count; i ++)
        {
            _items[i] = default(T) ;
        }
        _count = 0;
    }

    public bool Contains(T item)
    {
        return IndexOf(item) >= 0;
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        // Copies only the _count live items, not the spare capacity.
        Array.Copy(_items, 0, array, arrayIndex, _count);
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    public bool Remove(T item)
    {
        var index = IndexOf(item);
        if (index < 0) return false;
        RemoveAt(index);
        return true;
    }

    public IEnumerator<T> GetEnumerator()
    {
        // Reads the live array on each step, so changing the list while enumerating shows through.
        for (int i = 0; i < _count; i ++)
        {
            yield return _items[i];
        }
    }

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

}

}
