// Stand-in for the Unity engine: a plain Animator. It keeps its parameters and, in place
// of animation clips, the timed events that the host attaches to a trigger or bool (a
// stand-in-only call): setting it calls the named methods on the Animator's GameObject
// after their delays in scaled time, unless the Animator is disabled by then.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        struct ClipEvent
        {
            public string Parameter;
            public float Delay;
            public string Method;
        }

        struct Pending
        {
            public float Time;
            public string Method;
        }

        static readonly List<Animator> scheduled = new List<Animator>();

        /// <summary>Stand-in only: raised when a bool changes or a trigger is set, for the host to show.</summary>
        public static event System.Action<Animator, string, bool> Changed;

        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, bool> triggers = new Dictionary<string, bool>();
        List<ClipEvent> clipEvents = new List<ClipEvent>();
        [System.NonSerialized] readonly List<Pending> pending = new List<Pending>();

        /// <summary>Stand-in only: a clip event that calls method after delay when parameter is set.</summary>
        public void AddEvent(string parameter, float delay, string method)
        {
            clipEvents.Add(new ClipEvent { Parameter = parameter, Delay = delay, Method = method });
        }

        public void SetBool(string name, bool value)
        {
            bools.TryGetValue(name, out bool previous);
            bools[name] = value;
            if (value != previous) Changed?.Invoke(this, name, value);
            if (value && !previous) Play(name);
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTrigger(string name)
        {
            triggers[name] = true;
            Changed?.Invoke(this, name, true);
            Play(name);
        }

        public void ResetTrigger(string name) => triggers[name] = false;

        public bool GetTrigger(string name) => triggers.TryGetValue(name, out bool value) && value;

        void Play(string parameter)
        {
            if (!enabled) return;
            foreach (var clipEvent in clipEvents)
            {
                if (clipEvent.Parameter != parameter) continue;
                pending.Add(new Pending { Time = UnityEngine.Time.time + clipEvent.Delay, Method = clipEvent.Method });
                if (!scheduled.Contains(this)) scheduled.Add(this);
            }
        }

        internal static void RunEvents()
        {
            foreach (var animator in scheduled.ToArray())
            {
                if (animator.destroyed)
                {
                    scheduled.Remove(animator);
                    continue;
                }
                for (int i = 0; i < animator.pending.Count; i++)
                {
                    var due = animator.pending[i];
                    if (due.Time > UnityEngine.Time.time) continue;
                    animator.pending.RemoveAt(i--);
                    if (animator.isActiveAndEnabled) animator.gameObject.SendMessage(due.Method);
                }
                if (animator.pending.Count == 0) scheduled.Remove(animator);
            }
        }

        internal static void Reset()
        {
            scheduled.Clear();
            Changed = null;
        }
    }
}
