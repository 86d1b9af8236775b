/*
 * Keeps a singleton registry of pooled objects. On Awake it appends every Poolable prefab loaded
 * from Resources "Prefabs" to PoolableList, which serves as a list of prototypes keyed by
 * PoolableKey. RegisterComponent indexes live Poolable instances by key. GetPooledComponent
 * returns the first registered instance whose Pooled flag is set; otherwise it instantiates a copy
 * of the matching prototype. It then activates whichever object it got and throws if it found
 * neither. This method does not add the copies it instantiates to the index.
 */
using System.Collections.Generic;

using WelmeVex.Components.Pooling;
using WelmeVex.Helpers;
using WelmeVex.Helpers.Enums;

using UnityEngine;

namespace WelmeVex.Components
{
    public class ComponentManager : MonoBehaviour
    {
      //// Fields
      public List<Poolable> PoolableList;

      //// Internal Field
      IDictionary<int, IList<Poolable>> _poolableIndex = new Dictionary<int, IList<Poolable>>(30);

      //// Properties
      public static ComponentManager Instance { get; set; }

      //// Internal methods
      Poolable GetPoolable(int poolableKey)
      {
        // Linear scan in which the first matching key wins, so a duplicate key later in the list
        // is never returned.
        for (var i = 0; i < PoolableList.Count; i++) {
          if (PoolableList[i].PoolableKey == poolableKey) {
            return PoolableList[i];
          }
        }

        return null;
      }

      //// Initialization and cleanup
      void Awake()
      {
        // The first instance keeps Instance, but any later instance still loads the prefabs into
        // its own list.
        if (Instance == null) Instance = this;

        // Load poolables into Lists
        var poolables = LoadPoolablePrefabs();
        // Prefabs are appended after any entries already in the list, so those earlier entries win
        // in GetPoolable.
        for (var i = 0; i < poolables.Length; i++) {
          PoolableList.Add(poolables[i]);
        }
      }

      //// Methods
      public static void FindComponentsInChildren<T>(Transform transform, List<T> list)
          where T: MonoBehaviour
      {
        var component = transform.GetComponent<T>();
        if (component != null) {
          list.Add(component);
        }

        // Depth-first walk that checks the transform itself before its children, so parents come
        // before their descendants in the list.
        for (int i = transform.childCount, j = 0; j < i; j++) {
          FindComponentsInChildren<T>(transform.GetChild(j), list);
        }
      }

      public static Poolable[] LoadPoolablePrefabs()
      {
        return Resources.LoadAll<Poolable>("Prefabs");
      }

      public void RegisterComponent<T>(T component)
          where T: MonoBehaviour
      {
        // Components that are not Poolable are silently ignored.
        if (component is Poolable) {
          var poolable = component as Poolable;
          IList<Poolable> poolables;

          if (!_poolableIndex.ContainsKey(poolable.PoolableKey)) {
            poolables = new List<Poolable>(5);
            _poolableIndex.Add(poolable.PoolableKey, poolables);
          } else {
            poolables = _poolableIndex[poolable.PoolableKey];
          }

          // Registering the same instance twice leaves a single entry.
          if (!poolables.QContains(poolable)) {
            poolables.Add(poolable);
          }
        }
      }

      public T GetPooledComponent<T>(PoolableType poolableType)
          where T: Poolable
      {
        return GetPooledComponent<T>((int)poolableType);
      }

      public T GetPooledComponent<T>(int poolableKey)
          where T: Poolable
      {
        T pooled = null;

        if (_poolableIndex.ContainsKey(poolableKey)) {
          var poolables = _poolableIndex[poolableKey];

          for (var i = 0; i < poolables.Count; i++) {
            // The cast can yield null for an instance that is not a T, which leaves pooled null
            // and falls through to instantiating a new copy.
            if (poolables[i].Pooled) {
              pooled = poolables[i] as T;
              break;
            }
          }
        }

        if (pooled == null) {
          var component = GetPoolable(poolableKey);
          if (component != null) {
            var go = GameObject.Instantiate(component.gameObject);
            pooled = go.GetComponent<T>();
          }
        }

        if (pooled != null) {
          // Activated before it is returned, whether it was reused or newly instantiated.
          pooled.Activate();
        } else {
          var poolableType = (PoolableType)poolableKey;
          // Key 0 is reported by its number rather than by its enum name.
          var className = poolableKey == 0 ? poolableKey.ToString() : poolableType.ToString();

          throw new UnityException("No object available in pool and prototype not available " + className);
        }

        return pooled;
      }
    }
}
