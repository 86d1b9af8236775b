// Stand-in for the Unity engine: the player loop. The host drives it one frame at a time
// with simulated (not wall-clock) time: fixed steps from an accumulator of scaled time,
// then trigger checks, then Update, coroutines, LateUpdate, animation events, audio and
// scene loading. Engine is a stand-in-only class; Unity has no such type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Message { Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationFocus, OnTriggerEnter }

        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static Component[] componentSnapshot = new Component[0];
        static bool componentsChanged;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>How many fixed steps have run since the last reset.</summary>
        public static int FixedStepCount { get; private set; }

        /// <summary>Errors and exceptions logged by the game's scripts since the last reset.</summary>
        public static int Errors { get; internal set; }

        /// <summary>Forgets every object and returns time, input and settings to a new program's state.</summary>
        public static void Reset()
        {
            foreach (var go in GameObjects.ToArray()) go.destroyed = true;
            GameObjects.Clear();
            components.Clear();
            componentSnapshot = new Component[0];
            coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Animator.Reset();
            AudioSource.Reset();
            UI.Text.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
            Social.Reset();
            Errors = 0;
            FixedStepCount = 0;
        }

        internal static void Register(GameObject go) => GameObjects.Add(go);
        internal static void Unregister(GameObject go) => GameObjects.Remove(go);

        internal static void Register(Component component)
        {
            components.Add(component);
            componentsChanged = true;
        }

        internal static void Unregister(Component component)
        {
            components.Remove(component);
            componentsChanged = true;
            if (component is MonoBehaviour behaviour) StopAllCoroutines(behaviour);
        }

        internal static Component[] Components
        {
            get
            {
                if (componentsChanged)
                {
                    componentSnapshot = components.ToArray();
                    componentsChanged = false;
                }
                return componentSnapshot;
            }
        }

        internal static IEnumerable<T> Active<T>() where T : Object
        {
            foreach (var component in Components)
            {
                if (component is T found && !component.destroyed && component.gameObject.activeInHierarchy) yield return found;
            }
        }

        #region Messages

        static MethodInfo Find(Type type, string name, int parameters)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == parameters) return method;
                }
            }
            return null;
        }

        static MethodInfo MessageMethod(MonoBehaviour behaviour, Message message)
        {
            var type = behaviour.GetType();
            if (!messageCache.TryGetValue(type, out var methods))
            {
                var names = (Message[])Enum.GetValues(typeof(Message));
                methods = new MethodInfo[names.Length];
                foreach (var name in names)
                {
                    int parameters = name == Message.OnApplicationFocus || name == Message.OnTriggerEnter ? 1 : 0;
                    methods[(int)name] = Find(type, name.ToString(), parameters);
                }
                messageCache[type] = methods;
            }
            return methods[(int)message];
        }

        internal static bool Send(MonoBehaviour behaviour, Message message, object argument = null)
        {
            var method = MessageMethod(behaviour, message);
            if (method == null) return false;
            Call(behaviour, method, argument == null ? null : new[] { argument });
            return true;
        }

        // Calls a parameterless method by name, as SendMessage and animation events do.
        internal static bool Invoke(MonoBehaviour behaviour, string methodName)
        {
            var key = (behaviour.GetType(), methodName);
            if (!methodCache.TryGetValue(key, out var method))
            {
                method = Find(behaviour.GetType(), methodName, 0);
                methodCache[key] = method;
            }
            if (method == null) return false;
            Call(behaviour, method, null);
            return true;
        }

        static void Call(MonoBehaviour behaviour, MethodInfo method, object[] arguments)
        {
            try
            {
                object result = method.Invoke(behaviour, arguments);
                if (result is IEnumerator routine) StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour behaviour)) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, Message.Awake);
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Send(behaviour, Message.OnEnable);
        }

        static bool Runs(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var component in Components)
            {
                if (component is MonoBehaviour behaviour && !behaviour.started && Runs(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, Message.Start);
                }
            }
        }

        static void Dispatch(Message message)
        {
            foreach (var component in Components)
            {
                if (!(component is MonoBehaviour behaviour) || !Runs(behaviour)) continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, Message.Start);
                    if (!Runs(behaviour)) continue;
                }
                Send(behaviour, message);
            }
        }

        /// <summary>Tells every running script that the application gained or lost focus.</summary>
        public static void SendFocus(bool focused)
        {
            foreach (var component in Components)
            {
                if (component is MonoBehaviour behaviour && Runs(behaviour)) Send(behaviour, Message.OnApplicationFocus, focused);
            }
        }

        internal static void SendTrigger(GameObject target, Collider other)
        {
            foreach (var component in target.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && Runs(behaviour)) Send(behaviour, Message.OnTriggerEnter, other);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == owner && coroutine.root == routine) StopCoroutine(coroutine);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner)) StopCoroutine(coroutine);
            }
        }

        static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    StopCoroutine(coroutine);
                    return;
                }
                if (coroutine.done) return;
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        StopCoroutine(coroutine);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.Wait(yielded);
                return;
            }
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.phase == phase && coroutine.Ready()) Step(coroutine);
            }
        }

        #endregion

        #region Loop

        /// <summary>Runs one frame of unscaled length deltaTime.</summary>
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            RunStarts();

            int steps = 0;
            Time.fixedAccumulator += Time.deltaTimeValue;
            // Unity bounds catch-up by clamping delta time to Time.maximumDeltaTime. Here a frame
            // runs at most ten fixed steps and any surplus stays in the accumulator. For example,
            // a 0.25 s frame at the default 0.02 step runs ten steps and carries 0.05 s into the
            // next frame.
            while (Time.fixedDeltaTime > 0f && Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && steps < 10)
            {
                steps++;
                FixedStepCount++;
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                RunStarts();
                Dispatch(Message.FixedUpdate);
                Physics.Step(Time.fixedDeltaTime);
                ResumeCoroutines(Coroutine.Phase.FixedUpdate);
                Time.EndFixedStep();
            }

            RunStarts();
            Dispatch(Message.Update);
            ResumeCoroutines(Coroutine.Phase.Update);
            Dispatch(Message.LateUpdate);
            // Clip events run here once per frame, after LateUpdate. Unity's Animator, in its
            // default update mode, evaluates and fires them after Update and before LateUpdate.
            Animator.RunEvents();
            AudioSource.Advance(Time.unscaledDeltaTime);
            SceneManagement.SceneManager.Advance(Time.unscaledDeltaTime);
            ResumeCoroutines(Coroutine.Phase.EndOfFrame);
            Input.EndFrame();
        }

        #endregion
    }

    public static class Time
    {
        static float frameTime;
        static float fixedTime;
        static bool inFixedStep;
        internal static float deltaTimeValue;
        internal static float fixedAccumulator;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float time => inFixedStep ? fixedTime : frameTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTimeValue;

        internal static void Reset()
        {
            frameTime = fixedTime = deltaTimeValue = fixedAccumulator = 0f;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            realtimeSinceStartup += unscaled;
            // The scaled delta is used without any clamp. Time.deltaTime can therefore exceed what
            // Unity would report, since Unity caps it at maximumDeltaTime, which this class lacks.
            deltaTimeValue = unscaled * timeScale;
            frameTime += deltaTimeValue;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep() => inFixedStep = false;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity's WaitForSecondsRealtime is a CustomYieldInstruction that a coroutine polls each
    /// frame. Here it is a plain YieldInstruction that Coroutine.Wait recognises by its type.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Phase phase;
        int yieldFrame;
        float resumeTime;
        bool realtime;
        object waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Wait(object yielded)
        {
            yieldFrame = Time.frameCount;
            phase = Phase.Update;
            resumeTime = 0f;
            realtime = false;
            waitingFor = null;
            switch (yielded)
            {
                case WaitForSeconds wait:
                    resumeTime = Time.time + wait.seconds;
                    break;
                case WaitForSecondsRealtime wait:
                    realtime = true;
                    resumeTime = Time.realtimeSinceStartup + wait.seconds;
                    break;
                case WaitForFixedUpdate _:
                    phase = Phase.FixedUpdate;
                    break;
                case WaitForEndOfFrame _:
                    phase = Phase.EndOfFrame;
                    break;
                case Coroutine _:
                case AsyncOperation _:
                    waitingFor = yielded;
                    break;
            }
        }

        internal bool Ready()
        {
            switch (phase)
            {
                case Phase.FixedUpdate:
                    return true;
                case Phase.EndOfFrame:
                    return yieldFrame <= Time.frameCount;
            }
            if (yieldFrame >= Time.frameCount) return false;
            if (waitingFor is Coroutine other) return other.done;
            if (waitingFor is AsyncOperation operation) return operation.isDone;
            return (realtime ? Time.realtimeSinceStartup : Time.time) >= resumeTime;
        }
    }
}
