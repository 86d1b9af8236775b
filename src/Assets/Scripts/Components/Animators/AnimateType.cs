/*
 * Generic from-to animation over a typed value, where subclasses supply Set and Get for the target
 * property and the blend in Update. The first Run overload fixes both endpoints; the second calls
 * it and then sets FromCurrent, so OnStart replaces From with the property's live value on the
 * first frame rather than when Run is called.
 */
using System.Collections;
using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Components.Animators
{
    public abstract class AnimateType<T> : AnimateByFrame
    {
        public T From;
        public T To;
        protected bool FromCurrent;

        protected override void OnStart()
        {
            if(FromCurrent)
            {
                From = Get();
            }
        }

        public IEnumerator Run( Transform target, T from, T to, float duration, float curve = 0f )
        {
            this.Target = target;
            this.From = from;
            this.To = to;
            this.FromCurrent = false;
            this.Duration = duration;
            this.Curve = curve;
            
            this.Reset();

            return this;
        }

        public IEnumerator Run( Transform target, T to, float duration, float curve = 0f )
        {
            this.Run( target, default( T ), to, duration, curve );

            // Must come after the inner Run, which clears FromCurrent.
            this.FromCurrent = true;

            return this;
        }

        protected abstract void Set( T value );
        protected abstract T Get();
    }
}
