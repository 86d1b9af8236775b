using System.Collections;
using UnityEngine;
using WelmeVex;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    /// <summary>
    /// Does nothing but wait for the duration.
    /// </summary>
    public class AnimateWait : AnimateByFrame
    {
        /// <summary>
        /// A duration of zero or less finishes on the first step without waiting a frame.
        /// </summary>
        public IEnumerator Run( float duration )
        {
            this.Reset();

            this.Duration = duration;

			return this;
        }

        protected override void Update()
        {
        }
    }
}
