/*
 * Moves a transform's local position between two Vector3 values, using the easing chosen in
 * AnimateVector3 and writing localPosition directly.
 */
using UnityEngine;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    public class AnimatePosition : AnimateVector3
    {
        protected override void Set( Vector3 value )
        {
            Target.localPosition = value;
        }

        protected override Vector3 Get()
        {
            return Target.localPosition;
        }
    }
}
