/*
 * Animates a transform's local rotation as Euler angles, reading the current angles from
 * localRotation and writing them back through Quaternion.Euler.
 */
using UnityEngine;
using WelmeVex.Helpers;

namespace WelmeVex.Components.Animators
{
    public class AnimateEuler : AnimateVector3
    {
        protected override void Set( Vector3 value )
        {
            Target.localRotation = Quaternion.Euler( value );
        }

        protected override Vector3 Get()
        {
            return Target.localRotation.eulerAngles;
        }
    }
}
