/*
 * Scales a transform by writing localScale each frame, and reads the current localScale as the
 * start value when the animation begins from current.
 */
using UnityEngine;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    public class AnimateScale : AnimateVector3
    {
        protected override void Set( Vector3 value )
        {
            Target.localScale = value;
        }

        protected override Vector3 Get()
        {
            return Target.localScale;
        }
    }
}
