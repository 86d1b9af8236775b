// Stand-in for the Unity engine: what its serializer does to the game's objects. New
// components and assets get empty (non-null) lists, arrays and strings; Instantiate clones
// a whole hierarchy, pointing references inside it at the clone's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Fills null serialized strings, arrays and lists of new objects with empty ones, and copies a
    /// source's fields onto a freshly created object, passing each engine object reference through
    /// a remap function; Cloner builds the inactive copy of a whole hierarchy first, then copies
    /// fields with a map from originals to their copies, so references inside the hierarchy point
    /// at the clone's parts.
    /// </summary>
    static class Serializer
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        // The fields Unity's serializer keeps: public, or marked [SerializeField]; never static or readonly.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField))) yield return field;
                }
            }
        }

        // The engine's own data fields of a component (its settings), without its identity.
        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t.Assembly != engine) continue;
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsLiteral) yield return field;
                }
            }
        }

        internal static void Initialize(object target)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null) continue;
                var type = field.FieldType;
                if (type == typeof(string)) field.SetValue(target, string.Empty);
                else if (type.IsArray) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(type));
            }
        }

        internal static void CopyFields(object source, object target, Func<object, object> remap)
        {
            var fields = source is Component && source.GetType().Assembly == engine ? EngineFields(source.GetType()) : SerializedFields(source.GetType()).Concat(EngineFields(source.GetType()));
            foreach (var field in fields)
            {
                if (field.IsInitOnly) continue;
                field.SetValue(target, CopyValue(field.GetValue(source), remap));
            }
        }

        static object CopyValue(object value, Func<object, object> remap)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    return remap(reference);
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), remap), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(CopyValue(item, remap));
                    return listCopy;
                // Unity's serializer keeps no dictionaries, so a Unity clone gets whatever its
                // constructor and initializers give; this stub copies the dictionary instead,
                // sharing its keys and values.
                case IDictionary dictionary:
                    var dictionaryCopy = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary) dictionaryCopy.Add(entry.Key, entry.Value);
                    return dictionaryCopy;
                // Unity copies a [Serializable] class held in a serialized field by value, so each
                // clone gets its own instance; here such an object falls through and the clone
                // shares the original's instance.
                default:
                    return value;
            }
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go, parent, new Dictionary<Object, Object>());
                case Component component:
                    var map = new Dictionary<Object, Object>();
                    CloneHierarchy(component.gameObject, parent, map);
                    return map[component];
                default:
                    var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                    Serializer.CopyFields(original, asset, o => o);
                    asset.name = original.name + "(Clone)";
                    return asset;
            }
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var originals = new List<GameObject>();
            CreateObjects(original, parent, map, originals);
            foreach (var go in originals)
            {
                foreach (var component in go.components)
                {
                    Serializer.CopyFields(component, map[component], o => map.TryGetValue((Object)o, out var mapped) ? mapped : o);
                }
            }
            var clone = (GameObject)map[original];
            clone.name = original.name + "(Clone)";
            foreach (var go in originals) ((GameObject)map[go]).SetActiveFlag(go.activeSelf);
            if (clone.activeInHierarchy) clone.Activate();
            return clone;
        }

        static void CreateObjects(GameObject original, Transform parent, Dictionary<Object, Object> map, List<GameObject> originals)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            clone.SetActiveFlag(false);
            if (original.transform is RectTransform) clone.ReplaceTransform(new RectTransform());
            clone.transform.SetParent(parent, false);
            map[original] = clone;
            map[original.transform] = clone.transform;
            originals.Add(original);
            foreach (var component in original.components)
            {
                if (component is Transform) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in original.transform.Children()) CreateObjects(child.gameObject, clone.transform, map, originals);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }

        public string oldName { get; }
    }
}
