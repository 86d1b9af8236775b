using WelmeVex.Helpers;
using UnityEngine;

namespace WelmeVex.Components.Animators
{
    /// <summary>
    /// base class for an animation that is object agnostic, that is, it does not apply to a specific field, function, et.c
	/// </summary>
    public abstract class AnimateByFrame : CustomEnumerator
    {
        protected Transform Target;
        protected float Curve; // (0f) 0 == Linear, > 0 == variable speed with the ending of the animation being faster, < 0 == the beginning
        protected float Duration; // in seconds
        protected abstract void Update();

        /// <summary>
        /// A CurrentTime of zero marks the first step, so OnStart runs once after each Reset. When
        /// Duration is zero or less, that first call already ends: OnEnd runs and false is
        /// returned.
        /// </summary>
        public override bool MoveNext()
        {
            base.MoveNext();

            // onStart
            if( CurrentTime == 0f )
            {
                OnStart();
            }

            if( CurrentTime < Duration )
            {
                // CurrentTime can overshoot Duration by up to one frame, so Update may see a
                // fraction above 1.
                CurrentTime += Time.deltaTime;
                Update();
                return true;
            }
            else
            {
                IsRunning = false;

                OnEnd();

                return false;
            }
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnEnd()
        {
        }
    }
}
