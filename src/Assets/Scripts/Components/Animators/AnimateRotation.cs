/*
 * Applies the quaternion blend to a transform's localRotation, and reads localRotation as the
 * start value when the animation begins from the current rotation.
 */
using UnityEngine;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    public class AnimateRotation : AnimateQuaternion
    {
        protected override void Set( Quaternion value )
        {
            Target.localRotation = value;
        }

        protected override Quaternion Get()
        {
            return Target.localRotation;
        }
    }
}
