// Stand-in for the Unity engine: objects, game objects, components and their lifecycle
// (Awake at activation, messages found by name, the serializer's empty lists and strings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;

        [NonSerialized] readonly int instanceId = ++nextInstanceId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = string.Empty;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Active<T>().ToArray();

        /// <summary>
        /// Destruction here takes effect at once: the object compares equal to null and leaves the
        /// hierarchy on return, while Unity delays actual destruction until after the current
        /// Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    go.DestroyHierarchy();
                    break;
                // Any component is removed here, the Transform included, while Unity refuses to
                // destroy a Transform component and logs an error instead.
                case Component component:
                    component.gameObject.RemoveComponent(component);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] Transform transformComponent;
        [NonSerialized] bool active = true;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            Attach(transformComponent);
            Engine.Register(this);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool parentActive = transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy;
            active = value;
            if (parentActive)
            {
                if (value) Activate();
                else Deactivate();
            }
        }

        // the serializer's flag only: set on clones before they wake
        internal void SetActiveFlag(bool value) => active = value;

        internal void Activate()
        {
            foreach (var component in components.ToArray())
            {
                if (destroyed || !activeInHierarchy) return;
                Engine.Wake(component);
            }
            foreach (var child in transformComponent.Children())
            {
                if (destroyed || !activeInHierarchy) return;
                if (child.gameObject.active) child.gameObject.Activate();
            }
        }

        internal void Deactivate()
        {
            foreach (var component in components.ToArray()) component.OnDeactivated();
            foreach (var child in transformComponent.Children())
            {
                if (child.gameObject.active) child.gameObject.Deactivate();
            }
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            Engine.Register(component);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            transformComponent.MoveTo(replacement);
            components[components.IndexOf(transformComponent)] = replacement;
            Engine.Unregister(transformComponent);
            transformComponent.destroyed = true;
            replacement.owner = this;
            Engine.Register(replacement);
            transformComponent = replacement;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || typeof(UI.Graphic).IsAssignableFrom(type))
            {
                if (!(transformComponent is RectTransform)) ReplaceTransform(new RectTransform());
                if (type == typeof(RectTransform)) return transformComponent;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Serializer.Initialize(component);
            Attach(component);
            if (activeInHierarchy) Engine.Wake(component);
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            component.OnDeactivated();
            Engine.Unregister(component);
            components.Remove(component);
            component.destroyed = true;
        }

        internal void DestroyHierarchy()
        {
            foreach (var child in transformComponent.Children()) child.gameObject.DestroyHierarchy();
            foreach (var component in components.ToArray())
            {
                // OnDestroy is sent here before RemoveComponent sends OnDisable, and OnDisable
                // goes out even when the object is already inactive; Unity calls OnDisable first,
                // and not at all for an object that is already inactive.
                if (component is MonoBehaviour behaviour && behaviour.awoken) Engine.Send(behaviour, Engine.Message.OnDestroy);
                RemoveComponent(component);
            }
            transformComponent.SetParent(null, true);
            Engine.Unregister(this);
            destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found) return found;
            }
            return default(T);
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var component in components)
            {
                if (component is T found) results.Add(found);
            }
        }

        // Components of active objects only, unless inactive ones are asked for, as in Unity.
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var component in go.components)
            {
                if (component is T found) results.Add(found);
            }
            foreach (var child in go.transformComponent.Children()) Collect(child.gameObject, includeInactive, results);
        }

        // Calls a method by name on every script of this object, as animation events do.
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && Engine.Invoke(behaviour, methodName)) received = true;
            }
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver on {name}!");
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string value) => owner.CompareTag(value);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public void GetComponents<T>(List<T> results) => owner.GetComponents(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => owner.GetComponentsInChildren(includeInactive, results);

        // Called when the object leaves the hierarchy's active state or the component is removed.
        internal virtual void OnDeactivated() { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled => enabledFlag && owner != null && !destroyed && owner.activeInHierarchy;

        internal virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        internal override void OnDeactivated()
        {
            Engine.StopAllCoroutines(this);
            if (awoken && enabled) Engine.Send(this, Engine.Message.OnDisable);
        }

        internal override void OnEnabledChanged()
        {
            if (!awoken || !owner.activeInHierarchy) return;
            Engine.Send(this, enabled ? Engine.Message.OnEnable : Engine.Message.OnDisable);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.Initialize(instance);
            return instance;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
