/*
 * Base enumerator for timed routines: MoveNext stamps the time and ends immediately, and Reset
 * clears CurrentTime and marks the routine running. IsExpired turns true once the routine is
 * running and no MoveNext has happened for more than ExpireTime (3 s) of scaled Time.time.
 */
using WelmeVex.Components.Animators;
using System.Collections;
using UnityEngine;

namespace WelmeVex.Helpers
{
    public class CustomEnumerator : IEnumerator, IRunnable
    {
        public bool IsRunning { get; set; }
        public bool IsExpired { get { return IsRunning && Time.time - LastMoveNext > ExpireTime; } }
        protected float CurrentTime;
        protected float LastMoveNext;
        protected float ExpireTime = 3.0f;

        public virtual object Current
        {
            get { return null; }
        }

        public virtual bool MoveNext()
        {
            LastMoveNext = Time.time;
            return false;
        }

        public virtual void Reset()
        {
            CurrentTime = 0;
            IsRunning = true;
            LastMoveNext = Time.time;
        }
    }
}
